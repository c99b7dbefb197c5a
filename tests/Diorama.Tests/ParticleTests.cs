/*
 * Runs the particle emitters through whole frames and checks what they leave in the billboard
 * meshes and in their own particle lists. Each test builds its objects through Scene, which resets
 * the engine and registers a builder that the load calls. The test's references come out of that
 * lambda through locals declared before it. Tests then steer emitters with fields and SendMessage
 * and advance with Host.Frame or RunFrames. They read results from emitter getters or, through
 * MeshOf and Centres, from the vertices a ParticleBillboards object batched in its last frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The particle emitters in small scenes of their own: a main camera at the origin looking along +z, a ParticleBillboards
// object and the emitter, built the way the Player builds a scene (all Awake once the objects exist).
public class ParticleTests
{
	/// <summary>
	/// Engine.Fresh comes first so the builder and the load act on a reset engine; the builder runs
	/// inside LoadScene and adds the tagged camera before the test's own objects.
	/// </summary>
	static void Scene(Action build)
	{
		Engine.Fresh();
		Host.sceneBuilder = name =>
		{
			GameObject cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			// The MainCamera tag is what a lookup of the main camera by tag finds.
			Host.SetTag(cam, "MainCamera");
			build();
		};
		Host.LoadScene("particles");
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static GameObject At(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go;
	}

	// The mesh a ParticleBillboards object batches into (on its own "Billboard Mesh" object), and the centres of the quads it drew.
	static Mesh MeshOf(GameObject billboards)
	{
		// The private field myGameObject is read by reflection, so renaming it breaks every mesh
		// check here; the mesh sits on that separate object's MeshFilter, not on the billboards
		// object.
		FieldInfo meshObject = typeof(ParticleBillboards).GetField("myGameObject", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((GameObject)meshObject.GetValue(billboards.GetComponent<ParticleBillboards>())).GetComponent<MeshFilter>().mesh;
	}

	static List<Vector3> Centres(GameObject billboards)
	{
		Vector3[] vertices = MeshOf(billboards).vertices;
		List<Vector3> centres = new List<Vector3>();
		// Only the first NumBillboardsRendered quads count, and each takes four consecutive
		// vertices, so quad i is the mean of vertices 4i to 4i+3; for example, quad 1 uses
		// vertices 4 to 7.
		for (int i = 0; i < billboards.GetComponent<ParticleBillboards>().NumBillboardsRendered; i++)
			centres.Add((vertices[4 * i] + vertices[4 * i + 1] + vertices[4 * i + 2] + vertices[4 * i + 3]) * 0.25f);
		return centres;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// A distance tolerance of 0.001 is used because the vertices come out of float arithmetic
		// such as rotations.
		Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " but was " + actual);
	}

	[Fact]
	public void BillboardsOfAFrameAreBatchedIntoOneMeshEachInTheSizeItsEmitterGave()
	{
		ParticleBillboards billboards = null;
		ParticleBillboardsCS billboardsCS = null;
		Scene(() =>
		{
			billboards = Add<ParticleBillboards>("BillboardsPacMan");
			billboardsCS = Add<ParticleBillboardsCS>("BillboardsCS");
			billboardsCS.billboardMaterial = new Material();
		});
		Host.Frame();
		Vector2[] uv = new Vector2[8];
		for (int i = 0; i < uv.Length; i++) uv[i] = new Vector2(i, i);

		// two emitters of one frame: a small quad upright, a big one turned by 90 degrees (angle index 4 of 16)
		billboards.StartBillboardsFast(1f, 1f, 0.5f, 0.5f);
		// billboardIndex 1 selects the second group of four uv entries, so this quad's first uv is
		// uv[4] = (4,4). Its size is 1 by 1 with rotation centre (0.5,0.5), so its first corner is
		// pos + (-0.5, 0.5, 0) = (0.5, 2.5, 3).
		billboards.AddBillboardFast(new Billboard { pos = new Vector3(1f, 2f, 3f), angleIdx = 0, billboardIndex = 1 }, uv);
		billboards.StartBillboardsFast(2f, 2f, 1f, 1f);
		// This quad was started at size 2 with centre (1,1), and its first vertex is vertex 4 of
		// the mesh, expected at (1,1,0) after the quarter turn; billboardIndex 0 gives it uv[0] =
		// (0,0).
		billboards.AddBillboardFast(new Billboard { pos = Vector3.zero, angleIdx = 4, billboardIndex = 0 }, uv);
		billboardsCS.StartBillboards();
		// The CS object takes size and rotation centre from each Billboard rather than from a
		// start call, and it batches into a mesh of its own.
		billboardsCS.AddBillboard(new Billboard { pos = new Vector3(0f, 0f, 1f), angle = 1024, width = 1f, height = 1f, rotCenterX = 0.5f, rotCenterY = 0.5f }, uv);
		Host.Frame();

		Assert.Equal(2, billboards.NumBillboardsRendered);
		Mesh mesh = MeshOf(billboards.gameObject);
		// Two quads of two triangles each give 2 × 2 × 3 = 12 indices; the single CS quad below
		// gives 6.
		Assert.Equal(12, mesh.triangles.Length);
		Near(new Vector3(0.5f, 2.5f, 3f), mesh.vertices[0]);
		Near(new Vector3(1f, 1f, 0f), mesh.vertices[4]);
		Assert.Equal(new Vector2(4f, 4f), mesh.uv[0]);
		Assert.Equal(new Vector2(0f, 0f), mesh.uv[4]);
		Mesh meshCS = billboardsCS.GetBillboardGameObject().GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(6, meshCS.triangles.Length);
		Near(new Vector3(0.5f, -0.5f, 1f), meshCS.vertices[0]);

		// A frame with no new billboards empties both meshes and zeroes the count, so billboards
		// must be added again in every frame they should show.
		Host.Frame();
		Assert.Equal(0, billboards.NumBillboardsRendered);
		Assert.Empty(mesh.triangles);
		Assert.Empty(meshCS.triangles);
	}

	[Fact]
	public void PacmansKeepTheirAmountOnTheCollagenAsSetPacmanRelaysAndTheLysinFlowsBeside()
	{
		// The collagen triangle spans x 0 to 1 and z 5 to 6 at height 1 with upward normals; the
		// position bounds below allow slack around it.
		GameObject collagen = null, emitter = null, billboards = null;
		Scene(() =>
		{
			billboards = Add<ParticleBillboards>("BillboardsPacMan").gameObject;
			collagen = At("CollagenTuch1", new Vector3(0f, 1f, 5f));
			Mesh mesh = new Mesh();
			mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
			mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up };
			mesh.triangles = new[] { 0, 1, 2 };
			collagen.AddComponent<MeshFilter>().sharedMesh = mesh;
			emitter = At("PacmanAndLysinEmitter", new Vector3(0f, 0f, 5f));
			ParticleBillboardStarEmitter pacmans = emitter.AddComponent<ParticleBillboardStarEmitter>();
			pacmans.billboardObject = billboards;
			// doSpawn starts off, and the checks below expect the messages to have turned it on.
			pacmans.doSpawn = false;
			emitter.AddComponent<LysinEmitter>().billboardObject = billboards;
			emitter.AddComponent<SetPacman>();
		});
		ParticleBillboardStarEmitter star = emitter.GetComponent<ParticleBillboardStarEmitter>();
		Host.Frame();

		// SendMessage reaches every component on the emitter, so the star, lysin and SetPacman
		// components each answer the messages they define.
		emitter.SendMessage("SetCollisionObject", collagen);
		emitter.SendMessage("SetOnSurfaceControlAmount", 20);
		emitter.GetComponent<SetPacman>().SetNumSimultanousSpawnsLysin(2);
		emitter.SendMessage("SetMissleCount", 1f);
		emitter.SendMessage("SetDoSpawnLysin", true);
		Host.RunFrames(60);

		Assert.Equal(8, collagen.layer);
		Assert.True(star.doSpawn);
		Assert.Equal(20, ParticleBillboardStarEmitter.numPacmans);
		Assert.Equal(20, star.numPacmansOnSurface);
		for (int i = 0; i < star.GetNumParticles(); i++)
		{
			Vector3 p = star.GetPosOfParticle(i);
			Assert.InRange(p.y, 0.9f, 1.2f);
			Assert.InRange(p.x, -0.2f, 1.2f);
			Assert.InRange(p.z, 4.8f, 6.2f);
		}
		// Pacmans and lysin draw into the same billboards object, so the drawn count minus the 20
		// pacmans gives the lysin count.
		int lysin = billboards.GetComponent<ParticleBillboards>().NumBillboardsRendered - 20;
		Assert.InRange(lysin, 10, 30);

		emitter.SendMessage("SetOnSurfaceControlAmount", 5);
		Host.RunFrames(10);
		Assert.Equal(5, star.numPacmansOnSurface);

		// The global pause must freeze motion: particle 0 keeps its exact position over 30 frames.
		GlobalControl.isPaused = true;
		Vector3 before = star.GetPosOfParticle(0);
		Host.RunFrames(30);
		Assert.Equal(before, star.GetPosOfParticle(0));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MetastaticPacmansFlyInTheirConeTowardsTheTargetAndEscapeWhereTheHoleMapIsClear()
	{
		MetastaticPacmanEmmiter pacmans = null;
		Scene(() =>
		{
			At("EmmiterTarget", new Vector3(0f, 0f, 10f));
			pacmans = At("Emmiter", Vector3.zero).AddComponent<MetastaticPacmanEmmiter>();
			pacmans.billboardObject = Add<ParticleBillboards>("BillboardsPacMan").gameObject;
		});
		GameObject emitter = pacmans.gameObject;
		// Four pacmans are spawned each time, so every count checked below is a multiple of 4.
		emitter.SendMessage("SetNumSimultanousPacmans", 4);
		emitter.SendMessage("SetSpawnAngle", 20f);
		emitter.SendMessage("SetSpeed", 1f);
		emitter.SendMessage("SetDoSpawn", true);
		Host.RunFrames(60);

		int spawned = pacmans.GetNumParticles();
		Assert.InRange(spawned, 20, 40);
		Assert.Equal(0, spawned % 4);
		for (int i = 0; i < spawned; i++)
		{
			Vector3 p = pacmans.GetPosOfParticle(i);
			Assert.InRange(p.z, 0f, 1.3f);
			// The allowed radius is 0.3 at the base plus z·tan 10°, with 0.01 of slack, for a cone
			// of half-angle 10 degrees about +z; at z 1 that is about 0.3 + 0.176 + 0.01 ≈ 0.49.
			Assert.InRange(Mathf.Sqrt(p.x * p.x + p.y * p.y), 0f, 0.3f + p.z * Mathf.Tan(10f * Mathf.Deg2Rad) + 0.01f);
		}

		// While paused, nothing spawns, dies or moves for 300 frames.
		emitter.SendMessage("setPause", true);
		Vector3 before = pacmans.GetPosOfParticle(0);
		Host.RunFrames(300);
		Assert.Equal(spawned, pacmans.GetNumParticles());
		Assert.Equal(before, pacmans.GetPosOfParticle(0));

		// long lives, but a hole map that is clear everywhere: every new pacman escapes and lives a second at most
		emitter.SendMessage("setPause", false);
		// With lives fixed at 10, a count of at most 4 × 11 after 240 frames can only hold if
		// pacmans leave early through the hole map.
		emitter.SendMessage("SetLifeTimeRange", new Vector2(10f, 10f));
		emitter.SendMessage("SetHoleMap", new Texture2D(4, 4, TextureFormat.Alpha8, false));
		emitter.SendMessage("SetCurrentLifeTimeRange", new Vector2(0f, 0f));
		Host.RunFrames(240);
		Assert.InRange(pacmans.GetNumParticles(), 1, 4 * 11);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MissilesFlyAParabolaOntoTheirTargetAndVanishThere()
	{
		ParabolicMissilePacmanEmmiter missiles = null;
		Scene(() =>
		{
			missiles = At("VEGF", Vector3.zero).AddComponent<ParabolicMissilePacmanEmmiter>();
			missiles.billboardObject = Add<ParticleBillboards>("BillboardsPacMan").gameObject;
			missiles.Emitter = missiles.gameObject;
			missiles.EmitterTarget = At("center_locator_01", new Vector3(0f, 0f, 4f));
			missiles.Gravity = 2f;
			// Equal minimum and maximum lives of 10 are longer than the frame limit checked below,
			// so the missiles must vanish on reaching the target rather than from age.
			missiles.minLifeTime = missiles.maxLifeTime = 10f;
		});
		GameObject emitter = missiles.gameObject;
		emitter.SendMessage("SetNumSimultanousPacmans", 1);
		emitter.SendMessage("SetDoSpawn", true);
		Host.RunFrames(15);
		emitter.SendMessage("SetDoSpawn", false);

		ParticleBillboards billboards = missiles.billboardObject.GetComponent<ParticleBillboards>();
		float top = 0f;
		int frames = 0;
		// The frames == 0 test forces one pass even if the last frame drew nothing. The loop then
		// runs until no billboard is drawn or 600 frames pass, and it keeps the highest centre y
		// it sees.
		for (; frames < 600 && (frames == 0 || billboards.NumBillboardsRendered > 0); frames++)
		{
			Host.Frame();
			foreach (Vector3 p in Centres(billboards.gameObject)) top = Mathf.Max(top, p.y);
		}
		// The start and the target both lie at y 0, so a top between 0.5 and 4 shows the path
		// arced upward.
		Assert.InRange(top, 0.5f, 4f);
		Assert.InRange(frames, 60, 300);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ParabolicPacmansHideTheirAttractorsKeepTheirAmountOnTheSurfaceAndAnswerTheirCommands()
	{
		ParabolicPacmanEmmiter pacmans = null;
		Scene(() =>
		{
			for (int i = 0; i < 3; i++) At("Attractor" + i, new Vector3(i, 0f, 5f)).AddComponent<MeshRenderer>();
			pacmans = At("Emmiter", Vector3.zero).AddComponent<ParabolicPacmanEmmiter>();
			pacmans.billboardObject = Add<ParticleBillboards>("BillboardsPacMan").gameObject;
			pacmans.Emitter = pacmans.gameObject;
			pacmans.doSpawn = false;
		});
		// The attractor is already hidden at load, before any test frame runs.
		Assert.False(GameObject.Find("Attractor2").renderer.enabled);
		GameObject emitter = pacmans.gameObject;
		// A surface amount of 12 fills the emitter to 12 within 5 frames, even though doSpawn is
		// off.
		emitter.SendMessage("SetOnSurfaceControlAmount", 12);
		emitter.SendMessage("EnablePacmansOnSurfaceControl", true);
		Host.RunFrames(5);
		Assert.Equal(12, pacmans.numPacmansOnSurface);
		Assert.Equal(12, pacmans.GetNumParticles());

		emitter.SendMessage("setPause", true);
		Host.RunFrames(400);
		Assert.Equal(12, pacmans.GetNumParticles());

		// After KillAll, spawning 3 at a time is expected to switch surface control off, and
		// counts stay multiples of 3.
		emitter.SendMessage("KillAll");
		emitter.SendMessage("setPause", false);
		emitter.SendMessage("SetNumSimultanousPacmans", 3);
		emitter.SendMessage("SetDoSpawn", true);
		Host.RunFrames(60);
		Assert.False(pacmans.PacmansOnSurfaceControl);
		Assert.Equal(0, pacmans.GetNumParticles() % 3);
		Assert.InRange(pacmans.GetNumParticles(), 15, 30);
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// The spline is a parent object with child nodes node_1 and node_2 at the two given ends.
	/// </summary>
	static GameObject Spline(string name, Vector3 from, Vector3 to)
	{
		GameObject spline = new GameObject(name);
		At("node_1", from).transform.parent = spline.transform;
		At("node_2", to).transform.parent = spline.transform;
		return spline;
	}

	[Fact]
	public void SplineEmittersSpawnAlongTheirSplineMissilesHomeInAndNutrientsFollowTheSupply()
	{
		ParticleSplineMissileEmitter missiles = null;
		NaehrstoffeEmitter nutrients = null;
		Scene(() =>
		{
			GameObject billboards = Add<ParticleBillboards>("BillboardsNaehrstoffe").gameObject;
			missiles = Add<ParticleSplineMissileEmitter>("NaehrstoffEmitter");
			missiles.billboardObject = billboards;
			missiles.spline = Spline("NaehrstoffSpline", new Vector3(-1f, 0f, 5f), new Vector3(1f, 0f, 5f));
			missiles.EmitterTarget = At("Kapillare1", new Vector3(0f, 0f, 8f)).transform;
			missiles.Gravity = 2f;
			missiles.minLifeTime = missiles.maxLifeTime = 10f;
			nutrients = Add<NaehrstoffeEmitter>("MicronutrientEmitter");
			nutrients.billboardObject = Add<ParticleBillboards>("BillboardsMicronutrients").gameObject;
			nutrients.spline = Spline("MicronutrientSpline", new Vector3(-1f, 0f, 5f), new Vector3(1f, 0f, 5f));
		});
		// The supply is the static slider value: 5 keeps nutrients spawning, and setting it to 0
		// later stops them.
		MicroNutrientSlider.actualValue = 5f;
		nutrients.doSpawn = true;
		missiles.gameObject.SendMessage("SetNumSimultanousPacmans", 2);
		missiles.gameObject.SendMessage("SetDoSpawn", true);
		Host.RunFrames(15);
		missiles.gameObject.SendMessage("SetDoSpawn", false);

		// The missile spline runs from x -1 to 1 at z 5 with the target at z 8, so after 15 frames
		// the centres lie within x ±1.5 and at most 1 along z.
		List<Vector3> spawned = Centres(missiles.billboardObject);
		Assert.Equal(0, spawned.Count % 2);
		Assert.NotEmpty(spawned);
		foreach (Vector3 p in spawned)
		{
			Assert.InRange(p.x, -1.5f, 1.5f);
			Assert.InRange(p.z, 5f, 6f);
		}
		List<Vector3> rising = Centres(nutrients.billboardObject);
		// Nutrients appear in groups of ten, and at least one has already risen above y 0.01.
		Assert.Equal(0, rising.Count % 10);
		Assert.Contains(rising, p => p.y > 0.01f);

		int frames = 0;
		// Missiles are counted by their drawn centres, and all must be gone within 30 to 300
		// frames.
		while (frames < 600 && Centres(missiles.billboardObject).Count > 0) { Host.Frame(); frames++; }
		Assert.InRange(frames, 30, 300);

		// the nutrients fall after their rise; the chemo set draws them all with the first picture
		nutrients.gameObject.SendMessage("SetScene", -1);
		Host.RunFrames(200);
		Assert.Contains(Centres(nutrients.billboardObject), p => p.y < -0.1f);
		Mesh mesh = MeshOf(nutrients.billboardObject);
		for (int i = 0; i < nutrients.billboardObject.GetComponent<ParticleBillboards>().NumBillboardsRendered; i++)
			Assert.Equal(new Vector2(0f, 1f), mesh.uv[4 * i]);

		// With the supply at 0, nothing is drawn after 200 frames, so the nutrients already
		// present also expire.
		MicroNutrientSlider.actualValue = 0f;
		Host.RunFrames(200);
		Assert.Empty(Centres(nutrients.billboardObject));
		Assert.Empty(Host.errors);
	}
}
