/*
 * Runs a pooled particle effect that throws billboard particles from a spawn point toward
 * EmitterTarget along ballistic arcs and draws them through a ParticleBillboards batch. Update
 * advances a clock that stands still while GlobalControl.isPaused is set, spawns batches at random
 * intervals while doSpawn is true, then moves every live particle under gravity and a pull toward
 * the target. Particles live in a fixed array in which the first numParticles entries are alive,
 * and KillParticle swap-removes them. Start must run before Update, and a missing EmitterTarget
 * disables the component.
 */
using UnityEngine;

public class ParabolicMissilePacmanEmmiter : MonoBehaviour
{
	public GameObject billboardObject;
	private int numParticles= 0;
	
	/// <summary>
	/// Billboard indices chosen at random for each new particle by selectBillboard; each entry has
	/// an equal chance.
	/// </summary>
	public int[] selBillboards = new int[] {14,11};

	private ParticleBillboards particleBillboards;	
	private Transform spawnTransform;
	
	/// <summary>
	/// Size of the pool allocated in Start; spawns beyond it are dropped without notice.
	/// </summary>
	public int maxNumParticles = 2000;
	
	/// <summary>
	/// Scales the per-frame pull toward the target, which has length attractorStrength * dt /
	/// distance, so it grows as a particle closes in.
	/// </summary>
	public float attractorStrength = 1.0f;
	public bool doSpawn = false;
    public GameObject Emitter;
    public GameObject EmitterTarget;
    Vector3 EmitterTargetPos;
    
	/// <summary>
	/// maxSpawnDelay also caps the random head start that SpawnOneParticle gives each new particle
	/// along its launch velocity.
	/// </summary>
	public float minSpawnDelay = 0.1f;
	public float maxSpawnDelay = 0.2f;
	public int numSimultanousSpawns = 16;
	public float SpawnMinAngle = 40.0f;
	public float SpawnMaxAngle = 60.0f;
	/// <summary>
	/// Units per second squared of pausable time; EmmitOnParable uses the same value, so launched
	/// arcs land on the target when the attraction is weak.
	/// </summary>
	public float Gravity = 0.0981f;
	
	public float billboardWidth = 0.1f;
	public float billboardHeight = 0.1f;

	public float billboardRotCenterX = 0.05f;
	public float billboardRotCenterY = 0.05f;

	public float minParticleSpeed = 2.0f;
	public float maxParticleSpeed = 2.0f;
	
	public float WobblingSpeed = 0.2f;
	public float minWobbleRange = 0.1f;
	public float maxWobbleRange = 0.1f;
	public float orbitEscapeMaxLifeTime = 1.0f;
    
	public float minLifeTime = 3.0f;
	public float maxLifeTime = 3.0f;
    
    public bool doPause = false;
    /// <summary>
    /// Clock that advances only while not paused; spawn times and particle lifetimes are absolute
    /// values on this clock, so pauses do not age particles.
    /// </summary>
    float pausableTime = 0.0f;
    float pausableTimeOld = 0.0f;
    float timeDeltaTime = 0.0f;
	
	public float collagenOffset = 0.025f; //(width|height)*0.25;
	public GameObject collisionObject;
	public bool collisionInverted = false;
	/// <summary>
	/// Layer that SetCollisionObject assigns and the raycast mask 1 &lt;&lt; collisionLayerNr
	/// tests.
	/// </summary>
	public int collisionLayerNr = 13;
	public float collisionInvertedRange = 100.0f;

	
// UV-Template
private Vector2[] uVTemplate = new Vector2[]{
//0,1, 1/4,1, 1/4,3|4, 0,3|4,
     new Vector2(0,1),    new Vector2(0.25f,1),  new Vector2(0.25f,0.75f),new Vector2(0,0.75f),
//1/4,1, 2/4,1, 2/4,3|4, 1/4,3|4
     new Vector2(0.25f,1),new Vector2(0.5f,1),   new Vector2(0.5f,0.75f), new Vector2(0.25f,0.75f),
//2/4,1, 3/4,1, 3/4,3|4, 2/4,3|4
     new Vector2(0.5f,1), new Vector2(0.75f,1),  new Vector2(0.75f,0.75f),new Vector2(0.5f,0.75f),
//3/4,1, 1,1,     1,3|4,   3/4,3|4
     new Vector2(0.75f,1),new Vector2(1,1),      new Vector2(1,0.75f),    new Vector2(0.75f,0.75f),
//0,1|8, 1|8,1|8, 1|8,0,   0,0
     new Vector2(0,0.125f),   new Vector2(0.125f,0.125f),  new Vector2(0.125f,0), new Vector2(0,0),
//1/4,3|4, 2/4,3|4, 2/4,2|4, 1/4,2|4
     new Vector2(0.25f,0.75f), new Vector2(0.5f,0.75f), new Vector2(0.5f,0.5f), new Vector2(0.25f,0.5f),
//2/4,3|4, 3/4,3|4, 3/4,2|4, 2/4,2|4
     new Vector2(0.5f,0.75f), new Vector2(0.75f,0.75f), new Vector2(0.75f,0.5f), new Vector2(0.5f,0.5f),
//3/4,3|4, 1,3|4,   1,2|4,   3/4,2|4
     new Vector2(0.75f,0.75f), new Vector2(1,0.75f), new Vector2(1,0.5f), new Vector2(0.75f,0.5f),
//0,2|4, 1/4,2|4, 1/4,1/4, 0,1/4
     new Vector2(0,0.5f),    new Vector2(0.25f,0.5f), new Vector2(0.25f,0.25f),  new Vector2(0,0.25f),
//1/4,2|4, 2/4,2|4, 2/4,1/4, 1/4,1/4
     new Vector2(0.25f,0.5f),    new Vector2(0.5f,0.5f), new Vector2(0.5f,0.25f), new Vector2(0.25f,0.25f),
//1/4,1/8, 3/8,1/8, 3/8,0,   1/4,0
     new Vector2(0.25f,0.125f),  new Vector2(0.375f,0.125f),  new Vector2(0.375f,0.0f),  new Vector2(0.25f,0.0f),
//3/8,1/8, 4/8,1/8, 4/8,0,   3/8,0
     new Vector2(0.375f,0.125f), new Vector2(0.5f,0.125f),    new Vector2(0.5f,0.0f),   new Vector2(0.375f,0.0f),
//0,1/8,   1/8,1/8, 1/8,0,   0,0
     new Vector2(0.0f,0.125f),   new Vector2(0.125f,0.125f),  new Vector2(0.125f,0.0f), new Vector2(0.0f,0.0f),
//1/8,1/8, 2/8,1/8, 2/8,0,   1/8,0
     new Vector2(0.125f,0.125f), new Vector2(0.25f,0.125f),  new Vector2(0.25f,0.0f), new Vector2(0.125f,0.0f),
//2/4,2|4, 3/4,2|4, 3/4,1/4, 2/4,1/4
     new Vector2(0.5f,0.5f),    new Vector2(0.75f,0.5f), new Vector2(0.75f,0.25f),  new Vector2(0.5f,0.25f)
     };


	/// <summary>
	/// Absolute pausable time of the next batch, rerolled after each batch whether or not doSpawn
	/// allowed it.
	/// </summary>
	public float nextSpawnTime = 0.0f;
	private Vector3[] attractors;
	/// <summary>
	/// Update's loops use the field i, so methods called inside them must not change it;
	/// SetCurrentLifeTimeRange declares its own local i.
	/// </summary>
	private int i, j;
	private int emmitCounter = 0;
	private int debug = 0;
	
	
	MeshFilter centerMesh;
	public bool meshCenter = false;
	
	public bool debugLog = false;



	public void Awake()
	{
	}	
	

	/// <summary>
	/// Builds the whole pool up front with one Billboard per slot, all marked INACTIVE, so spawning
	/// later only reuses slots.
	/// </summary>
	public void Start ()
	{
		InitAttractors();

		numParticles = 0;
		emmitCounter = 0;
		particles = new ParticleX_PMP[maxNumParticles];
		
		for(i=maxNumParticles-1; i>=0; i--)
		{
			ParticleX_PMP particle = new ParticleX_PMP();
			particle.state = ParticleStateX_PMP.INACTIVE;
			Billboard bb = new Billboard();
			// Integer Random.Range excludes its maximum, so angle falls in 0–2046 and angleIdx in
			// 0–14.
			bb.angle = Random.Range(0,2047);
			bb.angleIdx = Random.Range(0,15);
			bb.billboardIndex = 14;
			bb.width = billboardWidth;
			bb.height = billboardHeight;
			bb.rotCenterX = billboardRotCenterX;
			bb.rotCenterY = billboardRotCenterY;
			particle.billboard = bb;
			particles[i] = particle;
		}
		
		if(!Emitter)
		{
			Debug.LogError("Emitter object is missing!");
		}

		if(!billboardObject)
		{
			Debug.LogError("BillboardObject not set! GameObject = "+gameObject);
		}
		
		particleBillboards = billboardObject.GetComponent<ParticleBillboards>();
		if(!particleBillboards)
		{
			Debug.LogError("ParticleBillboards not found! GameObject = "+gameObject);
		}

		nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);

		centerMesh = gameObject.GetComponent<MeshFilter>();// mesh
		
		// Reuses an existing object named "<name>.center" as the spawn point, or creates an empty
		// one with that name.
		if(GameObject.Find(gameObject.name+".center"))
		{
			spawnTransform = GameObject.Find(gameObject.name+".center").transform;
		}
		else
		{
			spawnTransform = new GameObject().transform;
			spawnTransform.name = gameObject.name+".center";
		}
		
		pausableTime = 0.0f;
		timeDeltaTime = 0.0f;
	}
	

	/// <summary>
	/// Runs before the pool is built; removing collisionObject from the collision layer means
	/// raycasts ignore it until SetCollisionObject is called.
	/// </summary>
	public void InitAttractors()
	{
        if(EmitterTarget == null)
        {
            Debug.LogError("EmitterTarget is missing");
        	this.enabled = false;
        }

		if( collisionObject )
		{
			collisionObject.layer = 0;//default			
		}
	}


	public void Update()
	{
        doPause = GlobalControl.isPaused;

		// While paused the delta is zero, so particles freeze, lifetimes do not run out and no
		// batch becomes due.
		pausableTimeOld = pausableTime;
		if(!doPause)
			pausableTime += Time.deltaTime;
		timeDeltaTime = pausableTime - pausableTimeOld;
		
		
		// Mesh bounds are in local space, so only the transform's position is added; rotation and
		// scale are ignored.
		if(meshCenter)
		{
			centerMesh.sharedMesh.RecalculateBounds(); // mesh
			spawnTransform.position = centerMesh.sharedMesh.bounds.center + transform.position; // mesh
		}

        EmitterTargetPos = EmitterTarget.transform.position;
		
		// A due batch spawns numSimultanousSpawns particles at once, each capped by the pool size.
		if(pausableTime >= nextSpawnTime)
		{
			if(doSpawn)
			{
                for (i = numSimultanousSpawns - 1; i >= 0; i--)
                    SpawnOneParticle(0, timeDeltaTime);
			}
			
			nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
		}			

		// Every live particle is added between StartBillboardsFast and EndBillboardsFast, so the
		// batch is rebuilt each frame.
		particleBillboards.StartBillboardsFast(billboardWidth, billboardHeight, billboardRotCenterX,  billboardRotCenterY);
		
		for(i=numParticles-1; i>=0; i--)
		{
			// vSpeed here is this frame's displacement, taken from the velocity before gravity
			// lowers its y part, so gravity affects motion from the next frame on.
			vSpeed = particles[i].vSpeed * timeDeltaTime;
			particles[i].vSpeed.y -= Gravity * timeDeltaTime;

			// The pull is added to the displacement only, not to the stored velocity. Example:
			// distance 2, strength 1, dt 0.02 gives a step of 0.01 toward the target.
			vDist = (EmitterTargetPos) - particles[i].billboard.pos;
			distPow2 = vDist.x*vDist.x + vDist.y*vDist.y + vDist.z*vDist.z;
			vSpeed += vDist * (attractorStrength * timeDeltaTime / distPow2);
			
			// When the target is closer than about one frame's step (1.1 times the squared step),
			// the lifetime is set to now, so the particle is drawn once more and then killed
			// below.
			if(distPow2  < vSpeed.sqrMagnitude * 1.1f)
			{
                particles[i].lifeTime = pausableTime;
			}

			particleBillboards.AddBillboardFast(particles[i].billboard, uVTemplate);
			particles[i].billboard.pos += vSpeed;
			
			// Iterating backward makes removal safe: KillParticle moves the last live particle,
			// which has already been processed this frame, into slot i.
			if(pausableTime >= particles[i].lifeTime)
			{
				KillParticle(i);
			}
		}
		particleBillboards.EndBillboardsFast();
	}
	
	
	public void SpawnOneParticle(float timeOffset, float timeDeltaTime)
	{
		if(debugLog) 
		{
			print("Spawn: "+numParticles);
		}

		// A full pool drops the spawn without an error.
		if(numParticles >= maxNumParticles)
		{
			return;
		}
		
		particles[numParticles].state = ParticleStateX_PMP.THROWING;
		particles[numParticles].billboard.billboardIndex = selectBillboard();
        emmitCounter++;
		
		particles[numParticles].timeOffset = timeOffset;
		particles[numParticles].billboard.pos = spawnTransform.position;
		particles[numParticles].targetPos = GetAttractorPos();
		particles[numParticles].targetOrgPos = particles[numParticles].targetPos;
		particles[numParticles].targetNormal = GetAttractorNormal();

        particles[numParticles].vSpeed = EmmitOnParable(particles[numParticles].targetPos);

		// A random head start of up to maxSpawnDelay seconds along the launch velocity spreads out
		// particles spawned in the same frame.
		particles[numParticles].billboard.pos += particles[numParticles].vSpeed * Random.Range(0, maxSpawnDelay);

		particles[numParticles].lifeTime = pausableTime + Random.Range(minLifeTime, maxLifeTime);
		
		numParticles++;
	}
	
	
	/// <summary>
	/// Swap-remove: with 5 live particles, killing index 1 swaps slots 1 and 4, marks slot 4
	/// INACTIVE and leaves 4 alive. Objects are swapped, so each Billboard stays in the pool.
	/// </summary>
	public void KillParticle(int idx)
	{
		if(numParticles > 1)
		{
			tmpParticle = particles[idx];
			particles[idx] = particles[numParticles-1];
			particles[numParticles-1] = tmpParticle;

			particles[numParticles-1].state = ParticleStateX_PMP.INACTIVE;
		}
		numParticles--;
	}


	public Vector3 GetAttractorPos()
	{
		return EmitterTargetPos;
	}

	public Vector3 GetAttractorNormal()
	{
		return vn;
	}
	private Vector3 v;
	private Vector3 vn;
	
	float angle;
	/// <summary>
	/// Solves for the launch speed at a random elevation that makes a projectile under Gravity pass
	/// through targetPos, and returns that velocity in per-second units.
	/// </summary>
	public Vector3 EmmitOnParable(Vector3 targetPos)
    {
        v = targetPos - spawnTransform.position;

        angle = Random.Range(SpawnMinAngle, SpawnMaxAngle) * Mathf.PI / 180.0f; 
		
		s = Mathf.Sqrt(v.x*v.x + v.z*v.z);
		h = v.y;
		
		// From h = s·tanθ − g·s²/(2·v0²·cos²θ). Example: s=10, h=0, θ=45°, g=0.0981 gives v0 ≈
		// 0.99, and range v0²·sin2θ/g ≈ 10. If s·tanθ ≤ h the root is invalid and v0 becomes
		// infinite or NaN.
		v0 = s / Mathf.Cos(angle) 
            * Mathf.Sqrt(Gravity / (2*(s * Mathf.Tan(angle) - h)));
	
		// Keeping the horizontal part and setting y to s·tanθ gives a direction at exactly θ above
		// horizontal, which is then scaled to length v0.
		v.y = s * Mathf.Tan(angle);
		v *= v0 / v.magnitude;

		return v;
	}
	


	float s;
	float h;
	float v0;
	Vector3 newPos;
	/// <summary>
	/// Moves the particle's target a random distance within the wobble range in a random direction
	/// perpendicular to targetNormal, and points the particle's unit direction at the new target.
	/// </summary>
	public void SetNewWobbleOffset(int idx)
	{
	
		v = GetRandomOrthogonalDirection(particles[idx].targetNormal);
		particles[idx].targetPos = particles[idx].targetOrgPos + v * Random.Range(minWobbleRange, maxWobbleRange);
		newDir = particles[idx].targetPos - particles[idx].billboard.pos;
		newDir = newDir / newDir.magnitude;
		particles[idx].direction = newDir;
		particles[idx].speed = WobblingSpeed;
	}
	
	/// <summary>
	/// Randomizes the two components of the result that pair with the smaller parts of n and solves
	/// the third so that dot(n, result) is 0. Dividing by the largest part of n keeps the divisor
	/// away from zero. Example: n=(0,1,0) gives y=0, a horizontal direction.
	/// </summary>
	public Vector3 GetRandomOrthogonalDirection(Vector3 n)
	{
		// plane through the origin: n.x*x+n.y*y+n.z*z = 0
		
		if(Mathf.Abs(n.x) > Mathf.Abs(n.y))
		{
			if(Mathf.Abs(n.x) > Mathf.Abs(n.z))
			{
				newPos.y = Random.Range(-1.0f, 1.0f);
				newPos.z = Random.Range(-1.0f, 1.0f);
				newPos.x = -(n.y*newPos.y + n.z*newPos.z) / n.x;
			}
			else
			{
				newPos.x = Random.Range(-1.0f, 1.0f);
				newPos.y = Random.Range(-1.0f, 1.0f);
				newPos.z = -(n.x*newPos.x + n.y*newPos.y) / n.z;
			}
		}
		else
		{
			if(Mathf.Abs(n.y) > Mathf.Abs(n.z))
			{
				newPos.x = Random.Range(-1.0f, 1.0f);
				newPos.z = Random.Range(-1.0f, 1.0f);
				newPos.y = -(n.x*newPos.x + n.z*newPos.z) / n.y;
			}
			else
			{
				newPos.x = Random.Range(-1.0f, 1.0f);
				newPos.y = Random.Range(-1.0f, 1.0f);
				newPos.z = -(n.x*newPos.x + n.y*newPos.y) / n.z;
			}
		}
		return newPos / newPos.magnitude;
	}
	
	RaycastHit hit = new RaycastHit();
	Ray ray = new Ray();
	/// <summary>
	/// Returns the first hit on the collision layer, or a vector of infinities when nothing is hit.
	/// When inverted, the ray starts collisionInvertedRange ahead and points back, so it finds
	/// surfaces facing away from pos.
	/// </summary>
	public Vector3 GetCollisionTargetPos(Vector3 pos, Vector3 dir)
	{
		if(!collisionInverted)
		{
			ray.origin = pos;
			ray.direction = dir;
		}
		else
		{
			ray.origin = pos + dir*collisionInvertedRange;
			ray.direction = -dir;
		}
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << collisionLayerNr))
		{
			return hit.point;
		}
		return new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);		
	}
	
	/// <summary>
	/// Reads the hit stored by the last GetCollisionTargetPos call, so call it only after that
	/// method; in inverted mode the normal is flipped to face back along the original direction.
	/// </summary>
	public Vector3 GetCollisionNormal()
	{
		if(!collisionInverted)
			return hit.normal;
		else
			return -hit.normal;
	}

	
	public void SetNumSimultanousPacmans(int num)
	{
		numSimultanousSpawns = num;
	}

	public void SetDoSpawn(bool _doSpawn)
	{
		doSpawn =  _doSpawn;
	}	
	
	/// <summary>
	/// Rerolls the remaining lifetime of every live particle from now, with x as the minimum and y
	/// as the maximum.
	/// </summary>
	public void SetCurrentLifeTimeRange(Vector2 lifeTimeMinMax)
	{
		for (int i=numParticles-1; i>=0; --i)
		{
			particles[i].lifeTime = pausableTime + Random.Range(lifeTimeMinMax.x, lifeTimeMinMax.y);
		}
	}
	
	/// <summary>
	/// Puts the previous object back on layer 0 and the new one on collisionLayerNr, so only the
	/// current object is hit by the raycasts.
	/// </summary>
	public void SetCollisionObject(GameObject newCollisionObject)
	{
		if( collisionObject )
		{
			collisionObject.layer = 0;//default
		}

		collisionObject = newCollisionObject;
		
		if( collisionObject )
		{
			collisionObject.layer = collisionLayerNr;
		}
	}
	
	/// <summary>
	/// An empty selBillboards makes Random.Range return 0 and the index throw.
	/// </summary>
	public int selectBillboard()
	{
		return selBillboards[Random.Range(0,selBillboards.Length)];//fancy billboards
	}
	
	/// <summary>
	/// Only INACTIVE and THROWING are assigned here, and Update moves every live particle the same
	/// way whatever its state.
	/// </summary>
	private enum ParticleStateX_PMP
	{
		INACTIVE,
		THROWING,
		WOBBLING,
		HOMINGMISSILING,
		ESCAPEINTOORBIT
	};
	
	/// <summary>
	/// vSpeed is the velocity per second of pausable time; lifeTime is the absolute pausable time
	/// at which the particle dies.
	/// </summary>
	private class ParticleX_PMP
	{
		public ParticleStateX_PMP state;
		public Billboard billboard;
		public Vector3 direction;
		public Vector3 targetPos;
		public Vector3 targetOrgPos;
		public Vector3 targetNormal;
        public Vector3 vSpeed;
        public float speed;
        public float timeOffset;
		public float lifeTime;
	}


	/// <summary>
	/// Scratch values shared by Update and the helpers, overwritten for each particle or call and
	/// never meaningful between calls.
	/// </summary>
	Vector3 vSpeed;
    float speed;
	Vector3 vDist = Vector3.zero;
	float distPow2;
	Vector3 newDir;
	Vector3 newTargetPos;
	private ParticleX_PMP[] particles;
	float t = 0;
	float frameSpeed;
	float frameSpeedPow2;
	float TargetRangePow2;
	private int pIdx;
    ParticleX_PMP tmpParticle;
}
