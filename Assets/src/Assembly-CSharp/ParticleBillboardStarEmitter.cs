/*
 * Runs a pool of billboard particles that spawn, fly in a straight line to random points sampled
 * on a collision mesh, then wobble around that point until their lifetime runs out. Update
 * advances a pausable clock, spawns on a randomized timer, moves each live particle and passes its
 * billboard to a ParticleBillboards component between StartBillboardsFast and EndBillboardsFast.
 * Live particles are packed at the front of a preallocated array, with numParticles as the
 * boundary, so removing one swaps it with the last live entry. Callers can make particles leave
 * the surface, retarget them to a new mesh, hold the wobbling count near a target amount, or claim
 * particles by index for homing missiles.
 */
using UnityEngine;

public class ParticleBillboardStarEmitter : MonoBehaviour {
	
	/// <summary>
	/// EMITTING means flying toward targetPos, WOBBLING means arrived and bouncing near
	/// targetOrgPos, and START_LEAVING_COLLAGEN means parked until lifeTime before flying off the
	/// surface.
	/// </summary>
	private enum ParticleState_S {
		INACTIVE = 0,
		EMITTING,
		WOBBLING,
		START_LEAVING_COLLAGEN,
		FADE_IN,
		FADE_OUt,
	};
	/// <summary>
	/// targetOrgPos is the sampled surface point that wobble targets are picked around, while
	/// targetPos is the current goal; lifeTime is an absolute pausableTime value, not a duration.
	/// </summary>
	private class Particle_BSE {
		public ParticleState_S	state;
		public Billboard 	billboard;
		public Vector3		direction;
		public float		speed;
		public float		timeOffset;
		public float		lifeTime;
		public Vector3		targetPos;
		public Vector3		targetOrgPos;
		public Vector3		targetNormal;
		public bool			takenByHomingMissile;
	};
	private class Attractor_S {
		public bool		active;
		public GameObject	gameObject;
		public Vector3		position;
		public float		radius;
		public float		radiusPow2;
	}
	public GameObject 	billboardObject;			// Set this to the Billboard Mesh Holder
	public int		maxNumParticles			= 100;	// The maximum number of particles
	public float  		minSpawnDelay			= 0.1f;	// The mimimum delay between two spawns
	public float  		maxSpawnDelay			= 0.2f;	// The maximum delay between two spawns
	public int    		numSimultanousSpawns		= 1;	// How many particles will be spawned at the same time
	/// <summary>
	/// Live particles occupy indices 0 to numParticles-1; slots beyond that are free for
	/// SpawnOneParticle.
	/// </summary>
	private int    		numParticles			= 0;	// Indicates how many of the maximal particles are currently existing
	/// <summary>
	/// Surface samples with y at or below this are rejected by GetCollisionTargetPos, within its
	/// retry limit.
	/// </summary>
	public float  		minimumPacmanSpawnY		= -1000000.0f;
	public bool   		preSpawnParticles		= false;// Pre-spawns particles with random offset when Start() is called
	public bool		doSpawn				= true;
	public bool		doPause				= false;
	/// <summary>
	/// Clock that only advances while not paused; spawn times, lifetimes and recenter times are all
	/// compared against it.
	/// </summary>
	private float 		pausableTime			= 0.0f;
	private float		pausableTimeOld			= 0.0f;
	/// <summary>
	/// Step of pausableTime this frame, zero while paused, so particle motion stops during a pause.
	/// </summary>
	private float		timeDeltaTime			= 0.0f;
	/// <summary>
	/// Spawn targets are lifted this far off the mesh along the interpolated surface normal.
	/// </summary>
	public float		collagenOffset			= 0.01f;
	public GameObject	collisionObject			= null;
	public int		collisionLayerNr		= 8;
	public bool		collisionInverted		= true;
	public float		collisionInvertedRange		= 1000.0f;
	public float		billboardWidth			= 0.1f;
	public float		billboardHeight			= 0.1f;
	/// <summary>
	/// The pivot sits rotCenterX right of and rotCenterY below the quad's top-left corner; with
	/// width 0.1 and both centers 0.05 the quad rotates around its middle.
	/// </summary>
	public float		billboardRotCenterX		= 0.05f;
	public float		billboardRotCenterY		= 0.05f;
	public float		minParticleSpeed		= 1.0f;
	public float		maxParticleSpeed		= 1.0f;
	public float		WobblingSpeed			= 0.2f;
	public float		minWobbleRange			= 0.1f;
	public float		maxWobbleRange			= 0.1f;
	public float		minLifeTime			= 5.0f;
	public float		maxLifeTime			= 10.0f;
	/// <summary>
	/// Upper bound of the random wait between LeaveCollagen and a wobbling particle starting to fly
	/// off.
	/// </summary>
	public float		leaveCollagenDelayTimeRange	= 1.0f;
	public float		leaveCollagenMinLifeTime	= 1.0f;
	public float		leaveCollagenMaxLifeTime	= 2.0f;
	public float		leaveCollagenSpeed		= 0.1f;
	public float		minAngleSpinDegree		= 20.0f;
	public float		maxAngleSpinDegree		= 50.0f;
	/// <summary>
	/// Overwritten from the static numPacmans at the start of every Update.
	/// </summary>
	public int		PacmansOnSurfaceSollAmount	= 100;
	/// <summary>
	/// Caps how many particles ControlPacmansAmountOnSurface spawns or kills in one call.
	/// </summary>
	public int		maxControlPacmans		= 5;
	public float		autoRecenterTimeIntervall	= 1.0f;
	public int		maxYPac				= -10000000;
	public int		minYPac				= 1000000;
	
	private ParticleBillboards	particleBillboards;
	public GameObject	spawnObject;
	private Transform	spawnTransform;
	private Particle_BSE []	particles;
	private float		nextSpawnTime;
	/// <summary>
	/// Shared loop counters; methods called from inside an i loop here do not touch i, and must
	/// not, or the outer loop would skip or repeat entries.
	/// </summary>
	private int		i;
	private int		j;
	private int		count;
	private float		angle;
	public int		numPacmansOnSurface;
	public bool		PacmansOnSurfaceControl;
	private bool		PacmansOnSurfaceControlLast;
	public bool		doAutoRecenter;
	private float		nextAutoRecenterTime;
	/// <summary>
	/// Shared by every emitter; SetOnSurfaceControlAmount writes it and each emitter copies it into
	/// PacmansOnSurfaceSollAmount every frame.
	/// </summary>
	public static int	numPacmans;
	public GameObject	centreObject;
	/// <summary>
	/// Scratch reference reused by most methods, so it is only valid until the next call that
	/// assigns it.
	/// </summary>
	private Particle_BSE	particle;
	private Vector3		vSpeed;
	private float		speed;
	private Vector3		vDist;
	private float		distPow2;
	private Vector3		newDir;
	private float		t;
	private int		numAttractors_S;
	private float		frameSpeed;
	private Particle_BSE	tmpParticle;
	private GameObject	colGameObject;
	private Mesh		mesh;
	private Vector3 []	vertices;
	private Vector3 []	normals;
	private int []		triangles;
	private int		rndTriIndex;
	private int		baryP1;
	private int		baryP2;
	private int		baryP3;
	private float		baryU;
	private float		baryV;
	private Vector3		baryCoord;
	private Vector3		baryNormal;
	private Vector3		newPos;
	
	/// <summary>
	/// Four UV corners per entry, in the same corner order as the quad vertices; billboardIndex
	/// selects entry billboardIndex*4, and Start gives particles only entries 0 and 1.
	/// </summary>
	private Vector2 [] uVTemplate = new Vector2[] {
		new Vector2(0.25f, 0.125f), new Vector2(0.375f, 0.125f), new Vector2(0.375f, 0.0f), new Vector2(0.25f, 0.0f),
		new Vector2(0.375f, 0.125f), new Vector2(0.5f, 0.125f), new Vector2(0.5f, 0.0f), new Vector2(0.375f, 0.0f),
		new Vector2(0.0f, 0.125f), new Vector2(0.125f, 0.125f), new Vector2(0.125f, 0.0f), new Vector2(0.0f, 0.0f),
		new Vector2(0.125f, 0.125f), new Vector2(0.25f, 0.125f), new Vector2(0.25f, 0.0f), new Vector2(0.125f, 0.0f)
	};
	
	public void Awake () {
	}
	
	public void Start () {
		numParticles = 0;
		// The pool is sized once here; changing maxNumParticles after Start does not resize it.
		particles = new Particle_BSE[maxNumParticles];
		for (i = maxNumParticles - 1; i >= 0; i--) {
			Particle_BSE newParticle = new Particle_BSE();
			newParticle.state = ParticleState_S.INACTIVE;
			Billboard billboard = new Billboard();
			// angle lands in 0..2046 for the 2048-step sine tables used by AddBillboard; angleIdx
			// lands in 0..14 and picks a precomputed quad for AddBillboardFast.
			billboard.angle = Random.Range(0, 2047);
			billboard.angleIdx = Random.Range(0, 15);
			// Even and odd slots alternate between the first two UV entries.
			billboard.billboardIndex = i & 1;
			billboard.width = billboardWidth;
			billboard.height = billboardHeight;
			billboard.rotCenterX = billboardRotCenterX;
			billboard.rotCenterY = billboardRotCenterY;
			newParticle.billboard = billboard;
			particles[i] = newParticle;
		}
		
		if (!billboardObject) {
			Debug.LogError("BillboardObject not set! GameObject = " + gameObject);
		}
		particleBillboards = billboardObject.GetComponent<ParticleBillboards>();
		if (!particleBillboards) {
			Debug.LogError("ParticleBillboards not found! GameObject = " + gameObject);
		}
		
		if (collisionObject) {
			// Puts the mesh on the configured layer as soon as it is known; SetCollisionObject
			// does the same for later assignments.
			collisionObject.layer = collisionLayerNr;
		}
		
		if (spawnObject != null) {
			spawnTransform = spawnObject.transform;
		} else {
			ReCenter(1.0f);
		}
		
		nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
		pausableTime = 0.0f;
		timeDeltaTime = 0.0f;
		
		// Pre-spawning runs after the clock reset so the pre-spawned lifetimes are measured from
		// zero.
		if (preSpawnParticles) {
			PreSpawnManyParticles();
		}
		// The first auto recenter falls at a random point within one interval, later ones exactly
		// one interval apart.
		nextAutoRecenterTime = pausableTime + Random.Range(0.0f, autoRecenterTimeIntervall);
	}
	
	/// <summary>
	/// obj must not be null since its layer is set at once; live particles keep their old targets
	/// until UpdateCollisionMesh is called.
	/// </summary>
	public void SetCollisionObject (GameObject obj) {
		collisionObject = obj;
		collisionObject.layer = collisionLayerNr;
	}
	
	public void setPause (bool pause) {
		doPause = pause;
	}
	
	public void ReCenter (float faktor) {
	}
	
	public void PreSpawnManyParticles () {
		// Asks for maxNumParticles spawns; once the pool is full SpawnOneParticle just returns
		// false for the rest.
		for (i = maxNumParticles - 1; i >= 0; i--) {
			SpawnOneParticle(Random.Range(0.0f, 1.0f));
		}
	}
	
	public void Update () {
		// Pause follows GlobalControl.isPaused every frame, so a value set through setPause only
		// lasts until the next Update.
		doPause = GlobalControl.isPaused;
		PacmansOnSurfaceSollAmount = numPacmans;
		
		pausableTimeOld = pausableTime;
		if (!doPause) {
			pausableTime += Time.deltaTime;
		}
		timeDeltaTime = pausableTime - pausableTimeOld;
		
		// While surface control is on, timed spawning is suppressed but the timer is still
		// rescheduled.
		if (pausableTime >= nextSpawnTime) {
			if (doSpawn && !PacmansOnSurfaceControl) {
				for (i = numSimultanousSpawns - 1; i >= 0; i--) {
					SpawnOneParticle(0.0f);
				}
			}
			nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
		}
		
		if (doAutoRecenter && pausableTime >= nextAutoRecenterTime) {
			ReCenter(1.0f);
			nextAutoRecenterTime = pausableTime + autoRecenterTimeIntervall;
		}
		
		// Lets ParticleBillboards rebuild its cached quads if this emitter's size or pivot differs
		// from the last one used this frame.
		particleBillboards.StartBillboardsFast(billboardWidth, billboardHeight, billboardRotCenterX, billboardRotCenterY);
		numPacmansOnSurface = 0;
		// Walking backward makes KillParticle safe here: it swaps the last live particle into slot
		// i, and that one was already processed this frame.
		for (i = numParticles - 1; i >= 0; i--) {
			particle = particles[i];
			// Movement uses the direction from before this frame's re-aim, so a new direction
			// takes effect next frame.
			vSpeed = particles[i].direction * particle.speed * timeDeltaTime;
			vDist = particle.targetPos - particle.billboard.pos;
			distPow2 = vDist.x * vDist.x + vDist.y * vDist.y + vDist.z * vDist.z;
			// Arrival means being within 1.1 frames of travel; with speed 0.2 and a 0.02 step,
			// frameSpeed is 0.0044 and distances are compared squared to avoid a square root.
			frameSpeed = particle.speed * timeDeltaTime * 1.1f;
			if (distPow2 < frameSpeed * frameSpeed) {
				if (particle.state != ParticleState_S.WOBBLING) {
					particle.state = ParticleState_S.WOBBLING;
					particle.billboard.angleIdx = Random.Range(0, 15);
				}
				// Snapping onto the target and picking a fresh wobble target makes a wobbling
				// particle bounce between random points around targetOrgPos.
				particle.billboard.pos = particle.targetPos;
				SetNewWobbleOffset(particle);
			}
			
			if (particle.state == ParticleState_S.WOBBLING) {
				newDir = particle.targetPos - particle.billboard.pos;
				newDir = newDir / newDir.magnitude;
				particle.direction = newDir;
			} else if (particle.state == ParticleState_S.START_LEAVING_COLLAGEN && pausableTime >= particle.lifeTime) {
				particle.state = ParticleState_S.EMITTING;
				particle.targetPos = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				particle.direction = -particle.targetNormal;
				particle.speed = leaveCollagenSpeed;
				particle.lifeTime = pausableTime + Random.Range(leaveCollagenMinLifeTime, leaveCollagenMaxLifeTime);
			}
			
			// The quad is drawn at the position from before this frame's move.
			particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
			particle.billboard.pos += vSpeed;
			
			if (pausableTime >= particle.lifeTime) {
				KillParticle(i);
			} else if (particle.state == ParticleState_S.WOBBLING) {
				numPacmansOnSurface++;
			}
		}
		particleBillboards.EndBillboardsFast();
		
		if (PacmansOnSurfaceControl != PacmansOnSurfaceControlLast) {
			PacmansOnSurfaceControlLast = PacmansOnSurfaceControl;
		}
		
		// Only corrects the count while spawning is allowed and not paused, so a paused game keeps
		// its current number on the surface.
		if (PacmansOnSurfaceControl && doSpawn && numPacmansOnSurface != PacmansOnSurfaceSollAmount && !doPause) {
			ControlPacmansAmountOnSurface();
		}
	}
	
	private void SpawnParticles () {
		for (i = maxNumParticles - 1; i >= 0; i--) {
			SpawnOneParticle(0.0f);
		}
	}
	
	/// <summary>
	/// Takes the first free slot at index numParticles and returns false when the pool is full,
	/// which ControlPacmansAmountOnSurface uses to decide whether to place the new particle.
	/// </summary>
	private bool SpawnOneParticle (float timeOffset) {
		if (numParticles >= maxNumParticles) {
			return false;
		}
		particle = particles[numParticles];
		particle.state = ParticleState_S.EMITTING;
		particle.timeOffset = timeOffset;
		particle.speed = Random.Range(minParticleSpeed, maxParticleSpeed);
		particle.lifeTime = pausableTime + Random.Range(minLifeTime, maxLifeTime);
		particle.takenByHomingMissile = false;
		if (collisionObject) {
			// The mesh sample is in local space, so it is scaled by localScale and shifted by the
			// object's position to get a world target.
			particle.targetPos = Vector3.Scale(GetCollisionTargetPos(), collisionObject.transform.localScale) + collisionObject.transform.position;
			// Must follow GetCollisionTargetPos directly, as it reuses the triangle index and
			// weights that call left in fields.
			particle.targetNormal = GetCollisionNormal();
			particle.targetPos += particle.targetNormal * collagenOffset;
			particle.targetOrgPos = particle.targetPos;
		}
		numParticles++;
		return true;
	}
	
	/// <summary>
	/// Swap-with-last removal: with 5 live particles, killing index 1 moves particle 4 into slot 1
	/// and parks the dead one in slot 4 as INACTIVE, so indices held by callers can change meaning.
	/// </summary>
	public void KillParticle (int idx) {
		if (numParticles > 1) {
			tmpParticle = particles[idx];
			particles[idx] = particles[numParticles - 1];
			particles[numParticles - 1] = tmpParticle;
			particles[numParticles - 1].state = ParticleState_S.INACTIVE;
		}
		if (numParticles > 0) {
			numParticles--;
		}
	}
	
	/// <summary>
	/// Without a collisionObject the arrays cached by the previous call are reused.
	/// </summary>
	private Vector3 GetCollisionTargetPos () {
		colGameObject = collisionObject;
		if (collisionObject) {
			mesh = collisionObject.GetComponent<MeshFilter>().sharedMesh;
			vertices = mesh.vertices;
			triangles = mesh.triangles;
			normals = mesh.normals;
		}
		// Retries up to 1001 samples until one lies above minimumPacmanSpawnY; if none does, the
		// last sample is returned anyway.
		for (j = 1000; j >= 0; j--) {
			// Picks a random triangle and converts it to the index of its first corner in the
			// triangle list.
			rndTriIndex = Random.Range(0, triangles.Length / 3) * 3;
			baryU = Random.Range(0.0f, 1.0f);
			// The three weights always sum to 1, keeping the point inside the triangle; baryU 0.5
			// and baryV 0.3 give weights 0.5, 0.3 and 0.2.
			baryV = Random.Range(0.0f, 1.0f - baryU);
			baryCoord = baryU * vertices[triangles[rndTriIndex]]
				+ baryV * vertices[triangles[rndTriIndex + 1]]
				+ (1.0f - baryU - baryV) * vertices[triangles[rndTriIndex + 2]];
			if (baryCoord.y > minimumPacmanSpawnY) {
				break;
			}
		}
		return baryCoord;
	}
	
	private Vector3 GetCollisionNormal () {
		// Blends the corner normals with the same weights as the last position sample, then scales
		// the result to unit length.
		baryNormal = baryU * normals[triangles[rndTriIndex]]
			+ baryV * normals[triangles[rndTriIndex + 1]]
			+ (1.0f - baryU - baryV) * normals[triangles[rndTriIndex + 2]];
		return baryNormal / baryNormal.magnitude;
	}
	
	private Vector3 GetRandomDirection () {
		newDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		return newDir / newDir.magnitude;
	}
	
	/// <summary>
	/// Aims the particle straight at a new random point around targetOrgPos and switches it to the
	/// wobble speed.
	/// </summary>
	private void SetNewWobbleOffset (Particle_BSE particle) {
		particle.targetPos = GetRandomOffsetPosition(particle.targetOrgPos, particle.targetNormal, minWobbleRange, maxWobbleRange);
		newDir = particle.targetPos - particle.billboard.pos;
		newDir = newDir / newDir.magnitude;
		particle.direction = newDir;
		particle.speed = WobblingSpeed;
	}
	
	private Vector3 GetRandomOffsetPosition (Vector3 s, Vector3 n, float minimumRadius, float maximumRadius) {
		// Builds a random vector perpendicular to n by solving the dot product for the component
		// on n's largest axis, which keeps the divisor as large as possible; for n = (0,1,0) y
		// becomes 0 and the offset lies in the xz plane.
		if (Mathf.Abs(n.x) > Mathf.Abs(n.y)) {
			if (Mathf.Abs(n.x) > Mathf.Abs(n.z)) {
				newPos.y = Random.Range(-1.0f, 1.0f);
				newPos.z = Random.Range(-1.0f, 1.0f);
				newPos.x = -(n.y * newPos.y + n.z * newPos.z) / n.x;
			} else {
				newPos.x = Random.Range(-1.0f, 1.0f);
				newPos.y = Random.Range(-1.0f, 1.0f);
				newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
			}
		} else if (Mathf.Abs(n.y) > Mathf.Abs(n.z)) {
			newPos.x = Random.Range(-1.0f, 1.0f);
			newPos.z = Random.Range(-1.0f, 1.0f);
			newPos.y = -(n.x * newPos.x + n.z * newPos.z) / n.y;
		} else {
			newPos.x = Random.Range(-1.0f, 1.0f);
			newPos.y = Random.Range(-1.0f, 1.0f);
			newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
		}
		// Rescales that perpendicular vector to a random length between the two radii and adds it
		// to s.
		return s + newPos * (Random.Range(minimumRadius, maximumRadius) / newPos.magnitude);
	}
	
	public void UpdateCollisionMesh () {
		if (!collisionObject) {
			return;
		}
		Vector3 targetPos, targetNormal, direction;
		float newSpeed;
		// Every live particle gets a fresh surface sample and flies to it again as EMITTING at a
		// new random speed, including ones already wobbling.
		for (int idx = numParticles - 1; idx >= 0; idx--) {
			particle = particles[idx];
			if (particle.state != ParticleState_S.INACTIVE) {
				targetPos = GetCollisionTargetPos();
				targetNormal = GetCollisionNormal();
				direction = targetPos - particles[idx].billboard.pos;
				direction /= direction.magnitude;
				newSpeed = Random.Range(minParticleSpeed, maxParticleSpeed);
				particle.state = ParticleState_S.EMITTING;
				particle.targetPos = targetPos;
				particle.targetOrgPos = targetPos;
				particle.direction = direction;
				particle.targetNormal = targetNormal;
				particle.speed = newSpeed;
			}
		}
	}
	
	public void LeaveCollagen () {
		for (int idx = numParticles - 1; idx >= 0; idx--) {
			particle = particles[idx];
			// Particles still in flight get a lifetime of now, so the next Update removes them.
			if (particle.state == ParticleState_S.EMITTING) {
				particle.targetPos = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				particle.lifeTime = pausableTime;
			} else if (particle.state == ParticleState_S.WOBBLING) {
				// Wobbling particles stop where they are and wait a random delay, after which
				// Update sends them off the surface.
				particle.state = ParticleState_S.START_LEAVING_COLLAGEN;
				particle.speed = 0.0f;
				particle.lifeTime = pausableTime + Random.Range(0.0f, leaveCollagenDelayTimeRange);
			}
		}
	}
	
	public void ControlPacmansAmountOnSurface () {
		// Moves the wobbling count toward the target by at most maxControlPacmans per call; with
		// target 100, 92 on the surface and a cap of 5, five particles are added.
		if (numPacmansOnSurface < PacmansOnSurfaceSollAmount) {
			count = PacmansOnSurfaceSollAmount - numPacmansOnSurface;
			if (count > maxControlPacmans) {
				count = maxControlPacmans;
			}
			for (i = count - 1; i >= 0; i--) {
				// New particles skip the flight and are placed directly on their surface point,
				// already wobbling.
				if (SpawnOneParticle(0.0f)) {
					particle = particles[numParticles - 1];
					particle.state = ParticleState_S.WOBBLING;
					particle.billboard.pos = particle.targetPos;
					SetNewWobbleOffset(particle);
				}
			}
		} else if (numPacmansOnSurface > PacmansOnSurfaceSollAmount) {
			count = numPacmansOnSurface - PacmansOnSurfaceSollAmount;
			if (count > maxControlPacmans) {
				count = maxControlPacmans;
			}
			// Removes excess wobbling particles from the end of the live range, leaving particles
			// still in flight alone.
			for (i = numParticles - 1; i >= 0 && count > 0; i--) {
				if (particles[i].state == ParticleState_S.WOBBLING) { KillParticle(i); count--; }
			}
		}
	}
	
	public int GetNumParticles () {
		return numParticles;
	}
	
	/// <summary>
	/// Prefers an unclaimed wobbling particle, then any unclaimed one, then a random live one even
	/// if claimed, and returns -1 only when none are alive; the index stays valid only until the
	/// next KillParticle swap.
	/// </summary>
	public int FindTargetParticle () {
		for (i = numParticles - 1; i >= 0; i--) {
			particle = particles[i];
			if (particle.state == ParticleState_S.WOBBLING && !particle.takenByHomingMissile) {
				particle.takenByHomingMissile = true;
				return i;
			}
		}
		for (i = numParticles - 1; i >= 0; i--) {
			if (!particles[i].takenByHomingMissile) {
				particles[i].takenByHomingMissile = true;
				return i;
			}
		}
		if (numParticles > 0) {
			i = Random.Range(0, numParticles);
			particles[i].takenByHomingMissile = true;
			return i;
		}
		return -1;
	}
	
	public Vector3 GetParticleTargetNormal (int idx) {
		if (idx < 0 || idx >= numParticles) {
			// An out-of-range index yields a vector of positive infinity instead of throwing.
			return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		}
		return particles[idx].targetNormal;
	}
	
	public void Clear () {
		// Marks every slot as free; particle records keep their old field values until they are
		// spawned again.
		numParticles = 0;
	}
	
	public void StartSpawn () {
		doSpawn = true;
	}
	
	public void StopSpawn () {
		doSpawn = false;
	}
	
	public void SetNumSimultanousSpawnsPacman (int num) {
		numSimultanousSpawns = num;
	}
	
	public Vector3 GetPosOfParticle (int idx) {
		if (idx < 0 || idx >= numParticles) {
			return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		}
		return particles[idx].billboard.pos;
	}
	
	public void EnablePacmansOnSurfaceControl (bool enable) {
		PacmansOnSurfaceControl = enable;
	}
	
	public void SetOnSurfaceControlAmount (int amount) {
		PacmansOnSurfaceSollAmount = amount;
		Debug.Log("Checken");
		// Writing the shared static makes every emitter adopt this amount on its next Update.
		numPacmans = PacmansOnSurfaceSollAmount;
	}
}
