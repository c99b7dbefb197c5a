/*
 * Emits particles at random points along a polyline defined by a spline object's children and
 * launches each on a ballistic arc toward EmitterTarget. Each frame, particles fall under gravity,
 * are pulled toward the target, are drawn through ParticleBillboards and are recycled when their
 * lifetime ends. Particles live in a preallocated pool whose first numParticles entries are
 * active. All timing uses a private clock that advances only while GlobalControl.isPaused is
 * false. Start must run before Update because it builds the pool, the trigonometry tables and the
 * spline.
 */
using UnityEngine;

public class ParticleSplineMissileEmitter : MonoBehaviour
{
	/// <summary>
	/// One of these billboard indices is picked at random for each spawned particle.
	/// </summary>
	public int[] selBillboards = new int[] { 14, 11 };
	public int maxNumParticles = 2000;
	
	int numParticles = 0;
	public GameObject billboardObject;
	
	public float attractorStrength = 2f;
	
	public bool doSpawn = false;
	public float minSpawnDelay = 0.1f;
	public float maxSpawnDelay = 0.2f;
	public int numSimultanousSpawns = 50;
	
	public GameObject spline;
	public Transform EmitterTarget;
	Vector3 EmitterTargetPos;
	
	/// <summary>
	/// Whole degrees from these limits index 90-entry tables, so both must stay within 0–89.
	/// </summary>
	public float SpawnMinAngle = 40.0f; //0..89
	public float SpawnMaxAngle = 60.0f; //0..89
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
	/// pausableTime advances by real deltaTime only while unpaused; timeDeltaTime is each frame's
	/// step, so it is zero while paused and all motion freezes.
	/// </summary>
	float pausableTime;
	float pausableTimeOld;
	float timeDeltaTime;

	/// <summary>
	/// A node's length and reciprocals describe the segment to the next node; the last node keeps
	/// zeros.
	/// </summary>
	public class SplineNode_PSMP{
		public Vector3 position;
		public float length;
		public float oneOverMagnitude;
		public float oneOverSqrMagitude;
	}	
    private SplineNode_PSMP[] splineNodes;
	float splineLengthFull;
	
	private enum ParticleStateX_PSME{
		INACTIVE,
		THROWING,
		WOBBLING,
		HOMINGMISSILING,
		ESCAPEINTOORBIT
	}
	
	private class ParticleX_PSME{
		public ParticleStateX_PSME state;
		public Billboard billboard;
		public Vector3 direction;
		public Vector3 vSpeed;
		public float speed;
		public float timeOffset;
		public float lifeTime;
	}
	
	private ParticleBillboards particleBillboards;
	
	private Transform spawnTransform;

	/// <summary>
	/// Sixty UV pairs in groups of four, passed unchanged to AddBillboardFast for every particle.
	/// </summary>
	private Vector2[] uVTemplate = new Vector2[60] {
			new Vector2(0.0f, 1.0f), 			new Vector2(0.25f,1.0f), new Vector2(0.25f, 0.75f), new Vector2(0.0f, 0.75f), 
			new Vector2(0.25f, 1.0f), new Vector2(0.5f, 1.0f), new Vector2(0.5f, 0.75f), new Vector2(0.25f, 0.75f), 
			new Vector2(0.5f, 1.0f), new Vector2(0.75f, 1.0f), new Vector2(0.75f, 0.75f), new Vector2(0.5f, 0.75f), 
			new Vector2(0.75f, 1.0f), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 0.75f),new Vector2(0.75f, 0.75f),

			new Vector2(0.0f, 0.125f), new Vector2(0.125f, 0.125f), new Vector2(0.125f, 0.0f), new Vector2(0.0f, 0.0f),
			new Vector2(0.25f, 0.75f), new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.5f), new Vector2(0.25f, 0.5f),
			new Vector2(0.5f, 0.75f), new Vector2(0.75f, 0.75f), new Vector2(0.75f, 0.5f), new Vector2(0.5f, 0.5f),
			new Vector2(0.75f, 0.75f), new Vector2(1.0f, 0.75f), new Vector2(1.0f, 0.5f), new Vector2(0.75f, 0.5f),

			new Vector2(0.0f, 0.5f), new Vector2(0.25f, 0.5f), new Vector2(0.25f, 0.25f), new Vector2(0.0f, 0.25f),
			new Vector2(0.25f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.25f), new Vector2(0.25f, 0.25f),
			new Vector2(0.25f, 0.125f), new Vector2(0.375f, 0.125f), new Vector2(0.375f, 0.0f), new Vector2(0.25f, 0.0f),
			new Vector2(0.375f, 0.125f), new Vector2(0.5f, 0.125f), new Vector2(0.5f, 0.0f), new Vector2(0.375f, 0.0f),

			new Vector2(0.0f, 0.125f), new Vector2(0.125f, 0.125f), new Vector2(0.125f, 0.0f), new Vector2(0.0f, 0.0f),
			new Vector2(0.125f, 0.125f), new Vector2(0.25f, 0.125f), new Vector2(0.25f, 0.0f), new Vector2(0.125f, 0.0f),
			new Vector2(0.5f, 0.5f), new Vector2(0.75f, 0.5f), new Vector2(0.75f, 0.25f), new Vector2(0.5f, 0.25f)
	
	};
	
	// Use this for initialization
	public void Awake ()
	{
		
	}
	
	/// <summary>
	/// The pool size is fixed here, so a later change to maxNumParticles doesn't resize it.
	/// </summary>
	public void Start ()
	{
		numParticles = 0;
	
		particles = new ParticleX_PSME[maxNumParticles];
		int i;
		for(i = maxNumParticles-1; i>=0; i--)
		{
			ParticleX_PSME p = new ParticleX_PSME();
			p.state = ParticleStateX_PSME.INACTIVE;
			
			Billboard b = new Billboard();
			// The integer Random.Range excludes its upper bound: angle falls in 0–2046 and
			// angleIdx in 0–14.
			b.angle = Random.Range(0, 2047);
			b.angleIdx = Random.Range(0, 15);
			b.billboardIndex = 14;
			b.width = billboardWidth;
			b.height = billboardHeight;
			b.rotCenterX = billboardRotCenterX;
			b.rotCenterY = billboardRotCenterY;
			p.billboard = b;
			
			particles[i] = p;
		}
		
		emmitCounter = 0;
		
		if(!billboardObject){
			Debug.LogError("BillboardObject not set! GameObject = "+gameObject);
		}
		
		particleBillboards = (ParticleBillboards)billboardObject.GetComponent("ParticleBillboards");
		if(!particleBillboards){
			Debug.LogError("ParticleBillboards not found! GameObject = "+gameObject);
		}

		if((SpawnMinAngle < 0.0f) || (SpawnMinAngle >= 90.0f) || (SpawnMaxAngle < 0.0f) || (SpawnMaxAngle >= 90.0f)){
			Debug.LogError("SpawnAngles must be between 0-89 deg.");
		}
		
		// Tangent and cosine for each whole degree 0–89, read by EmmitOnParable.
		tanTable = new float[90];
		cosTable = new float[90];
		for(i = 0; i < 90; i++){
			tanTable[i] = Mathf.Tan(i*(Mathf.PI/180.0f));
			cosTable[i] = Mathf.Cos(i*(Mathf.PI/180.0f));
		}

		LoadSpline();

		nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);

		pausableTime = 0;
		timeDeltaTime = 0;
	}
	
	/// <summary>
	/// Node positions are copied once; moving the nodes afterwards requires calling LoadSpline
	/// again.
	/// </summary>
	public void LoadSpline(){
		if(spline == null){
			Debug.LogError("Error, please attach a spline");
		}

		// The spline object's own transform comes first and is skipped, leaving the children as
		// nodes in hierarchy order. For nodes at (0,0,0), (3,4,0) and (3,4,2), the segment lengths
		// are 5 and 2 and splineLengthFull is 7.
		Transform[] childs= spline.GetComponentsInChildren<Transform>();

		splineNodes = new SplineNode_PSMP[childs.Length-1];
		for(int i = 0; i < childs.Length-1; i++){
			splineNodes[i] = new SplineNode_PSMP();
			splineNodes[i].position = childs[i+1].transform.position;
		}
		
		splineLengthFull = 0.0f;
		for(int i = 0; i < splineNodes.Length-1; i++){
			splineNodes[i].length = (splineNodes[i+1].position - splineNodes[i].position).magnitude;
			splineLengthFull += splineNodes[i].length;

			splineNodes[i].oneOverSqrMagitude = 1.0f/(splineNodes[i+1].position - splineNodes[i].position).sqrMagnitude;
			splineNodes[i].oneOverMagnitude = 1.0f/(splineNodes[i+1].position - splineNodes[i].position).magnitude;
		}
	}
	
	/// <summary>
	/// Update overwrites doPause from the global flag each frame, so this value only holds until
	/// then.
	/// </summary>
	public void SetPause(bool pause){
		doPause = pause;
	}
	
	public void Update ()
	{
		doPause = GlobalControl.isPaused;
	
		pausableTimeOld = pausableTime;
		if(!doPause){
			pausableTime += Time.deltaTime;
		}
		timeDeltaTime = pausableTime - pausableTimeOld;
	
		EmitterTargetPos = EmitterTarget.position;
		
		// When the spawn time arrives, a burst of numSimultanousSpawns is spawned if doSpawn is
		// set, and the next time is drawn from [minSpawnDelay, maxSpawnDelay]. The schedule keeps
		// running while doSpawn is false, so enabling it takes effect at the next tick.
		if(pausableTime >= nextSpawnTime){
			if(doSpawn){
				for(i = numSimultanousSpawns-1; i >= 0; i--){
					SpawnOneParticle(0.0f, timeDeltaTime);
				}
			}
			nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
		}
		
		particleBillboards.StartBillboardsFast(billboardWidth,billboardHeight,billboardRotCenterX,billboardRotCenterY);
		
		// Walking backwards lets KillParticle swap the last active particle into slot i, because
		// that particle was already processed this frame.
		for(i = numParticles-1; i >= 0; i--){	
			
			particle = particles[i];

			// This frame's step uses the velocity from before this frame's gravity is applied.
			vSpeed = particle.vSpeed * timeDeltaTime;
			particle.vSpeed.y -= (Gravity * timeDeltaTime);

			vDist = EmitterTargetPos - particle.billboard.pos;
			distPow2 = vDist.x*vDist.x + vDist.y*vDist.y + vDist.z*vDist.z;
			// The pull is added to the step, not to the stored velocity, and scales as 1/distance.
			// With strength 2, dt 0.02 and distance 2: 2 × 0.02 / 4 = 0.01 × a vector of length 2,
			// giving a 0.02 step.
			vSpeed += vDist * ((attractorStrength * timeDeltaTime) / distPow2);

			// If the particle would get this close within one step, its lifetime is set to now, so
			// it is removed at the end of this iteration after being drawn and moved.
			if(distPow2 < vSpeed.sqrMagnitude*1.1f){ //prevent moving too near, because of high timeDeltaTime
				particle.lifeTime = pausableTime;
			}

			// Drawn at its position before this frame's move.
			particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
			
			//update			
			particle.billboard.pos += vSpeed;

			//kill
			
			if(pausableTime >= particle.lifeTime){
				// The field particle is reassigned by SpawnOneParticle, so spawning must stay
				// outside this loop.
				KillParticle(i);
			}
		}
		
		particleBillboards.EndBillboardsFast();
		
	}
	
	/// <summary>
	/// A request made while the pool is full is ignored; otherwise the first inactive slot is used.
	/// </summary>
	public void SpawnOneParticle(float timeOffset, float timeDeltaTime){
		if(numParticles >= maxNumParticles){
			return;
		}
		
		particle = particles[numParticles];
		
		particle.state = ParticleStateX_PSME.THROWING;
		particle.billboard.billboardIndex = selBillboards[Random.Range(0, selBillboards.Length)];
		particle.timeOffset = timeOffset;
		
		//emmit from spline
		particle.billboard.pos = EmmitOnSplineV2();

		particle.vSpeed = EmmitOnParable(particle.billboard.pos, EmitterTargetPos);
		
		// Advances each new particle by a random part of its path so a burst doesn't start from
		// the same point.
		particle.billboard.pos += particle.vSpeed * Random.Range(0.0f, maxSpawnDelay);
		
		particle.lifeTime = pausableTime + Random.Range(minLifeTime, maxLifeTime);
		
		numParticles++;
	}
	
	/// <summary>
	/// Swaps the killed particle with the last active one and shrinks the count. The object stays
	/// in the pool for reuse, and the active order changes.
	/// </summary>
	public void KillParticle(int idx){
		if(numParticles > 1){
			tmpParticle = particles[idx];
			particles[idx] = particles[numParticles-1];
			particles[numParticles-1] = tmpParticle;
		}
		if(numParticles > 0){
			numParticles--;
		}
	}
	
	/// <summary>
	/// Launch velocity for a projectile from source to target under Gravity at a random
	/// whole-degree elevation θ: v0 = s/cosθ × √(g / (2(s·tanθ − h))), which requires s·tanθ &gt;
	/// h. For s=4, h=0, θ=45 and g=0.0981, v0 ≈ 5.657 × 0.1107 ≈ 0.627, and the range formula v0² ×
	/// sin2θ / g gives back 4.
	/// </summary>
	public Vector3 EmmitOnParable(Vector3 sourcePos, Vector3 targetPos){

		v = targetPos - sourcePos;
		
		iAngle = (int)Random.Range(SpawnMinAngle, SpawnMaxAngle);
		
		s = Mathf.Sqrt(v.x*v.x + v.z*v.z);
		h = v.y;
		
		sTanAngle = s * tanTable[iAngle];
		
		// Truncating to int means only whole degrees from SpawnMinAngle up to SpawnMaxAngle are
		// used.
		v0 = (s/cosTable[iAngle])*(Mathf.Sqrt(Gravity/(2.0f*(sTanAngle-h))));
		
		
		// The horizontal direction is kept, y is set so the elevation equals θ, and the vector is
		// scaled to length v0 in units per second.
		v.y = sTanAngle;
		v *= v0/v.magnitude;
		
		return v;
	}
	
	/// <summary>
	/// Picks a uniform random distance along the polyline, walks the segments summing their
	/// lengths, and interpolates within the segment that contains it. With lengths 5 and 2 and a
	/// distance of 6, it takes segment 1 with t = (6−5)/2 = 0.5, halfway along that segment.
	/// </summary>
	public Vector3 EmmitOnSplineV2(){
		// Subtracting 0.0001 keeps the distance below the total so it lands in some segment; the
		// first node is the fallback result.
		randomLength = Random.Range(0.0f, splineLengthFull-0.0001f);
		lengthSum = 0.0f;

		pBest = splineNodes[0].position;
		for(j = 0; j < splineNodes.Length-1; j++){
			
			if(randomLength < splineNodes[j].length + lengthSum){
				t = (randomLength-lengthSum)/splineNodes[j].length;
				pBest = splineNodes[j].position + t*(splineNodes[j+1].position - splineNodes[j].position);
				break;
			}
			else{
				lengthSum += splineNodes[j].length;
			}
		}
		return pBest;
	}
	
	public void SetNumSimultanousPacmans(int num){
		numSimultanousSpawns = num;
	}
	
	public void SetDoSpawn(bool _doSpawn){
		doSpawn = _doSpawn;
	}
	
	/// <summary>
	/// Re-rolls the lifetimes of live particles only, measured from now; later spawns still use
	/// minLifeTime and maxLifeTime.
	/// </summary>
	public void SetCurrentLifeTimeRange(Vector2 lifeTimeMinMax){
		for(int i = numParticles-1; i >= 0; i--){	
			particles[i].lifeTime = pausableTime + Random.Range(lifeTimeMinMax.x, lifeTimeMinMax.y);
		}
	}
	
	/// <summary>
	/// Working fields shared across methods in place of locals.
	/// </summary>
	ParticleX_PSME[] particles;
	float nextSpawnTime;
	
	float[] tanTable;
	float[] cosTable;
	/// <summary>
	/// Used by both loops in Update, which run one after the other.
	/// </summary>
	int i;
	int j;
	
	int emmitCounter;

	ParticleX_PSME particle;	
	Vector3 vSpeed;
	float speed;
	Vector3 vDist;
	float distPow2;
	Vector3 newDir;
	Vector3 newTargetPos;
	float t;
	
	float frameSpeed;
	float frameSpeedPow2;
	int pIdx;
	
	float TargetRangePow2;
	
	ParticleX_PSME tmpParticle;
	Vector3 v;
	float angle;
	int iAngle;
	float s;
	float h;
	float v0;
	float sTanAngle;
	Vector3 pBest;
	float randomLength;
	float lengthSum;
	int bestJ;
}
