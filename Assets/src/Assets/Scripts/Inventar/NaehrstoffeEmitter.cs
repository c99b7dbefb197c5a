/*
 * Runs a pooled set of camera-facing billboard particles that start at random points along a
 * polyline and fly off sideways from it. The polyline's nodes come from the children of the spline
 * object. Start fills the pool and calls LoadSpline. Each Update then advances a pausable clock,
 * spawns a batch whenever a random timer runs out, moves each live particle under growing gravity
 * and submits all of them to the ParticleBillboards component. Live particles always sit at the
 * front of the pool array, and killing one swaps it with the last live one. SetScene changes which
 * billboard indices new particles cycle through.
 */
using UnityEngine;

public class NaehrstoffeEmitter : MonoBehaviour
{
    //--public
    public int maxNumParticles = 1000;
    public GameObject billboardObject;

    /// <summary>
    /// Seconds of pausable time between spawn batches, drawn anew after every batch whether or not
    /// doSpawn is set.
    /// </summary>
    public float minSpawnDelay = 0.1f;
    public float maxSpawnDelay = 0.2f;

    /// <summary>
    /// Update recomputes this every frame from MicroNutrientSlider.actualValue * 2, so a value set
    /// here or through SetNumSimultanousSpawnsMicronutrient lasts at most until the next frame.
    /// </summary>
    public int numSimultanousSpawns = 16;

    /// <summary>
    /// When false, the spawn timer keeps running but creates nothing; particles already alive keep
    /// moving and dying.
    /// </summary>
    public bool doSpawn = false;
    public float minimumSpawnRadius = 0.0f;
    public float maximumSpawnRadius = 2.0f;
    /// <summary>
    /// Multiplies the vertical part of each emit direction, which is then renormalised; at exactly
    /// 1 the step is skipped.
    /// </summary>
    public float EmittingHeightScale = 1.0f;
    /// <summary>
    /// Largest elevation of the emit direction above or below the horizontal plane, in degrees;
    /// GetRandomDirection rejects steeper directions.
    /// </summary>
    public float MaxEmmitAngle = 66;
    /// <summary>
    /// Starts far from any sensible angle, so the first Update always computes tanMaxEmmitAngle.
    /// </summary>
    private float lastMaxEmmitAngle = 99999;

    //define physics of projectile ejection
    public float gravity = 0.001f;

    //define the appearance of camera-facing billboards
    public float billboardWidth = 0.1f;

    public float billboardHeight = 0.1f;

    public float billboardRotCenterX = 0.05f;

    public float billboardRotCenterY = 0.05f;

    //define the speed of projectile ejection
    public float minParticleSpeed = 2.0f;

    public float maxParticleSpeed = 2.0f;

    public float minLifeTime = 3.0f;

    public float maxLifeTime = 3.0f;

    public bool doPause = false;
    /// <summary>
    /// Clock that only advances while GlobalControl.isPaused is false; spawn times and lifetimes
    /// are measured against it, and timeDeltaTime is its step for the frame, zero while paused,
    /// which freezes all motion.
    /// </summary>
    float pausableTime = 0;
    float pausableTimeOld = 0;
    float timeDeltaTime = 0;
    /// <summary>
    /// Cached tangent of MaxEmmitAngle, refreshed in Update only when the angle changes.
    /// </summary>
    float tanMaxEmmitAngle = 0.5f;

    //--private
    private int numParticles;

    private ParticleBillboards particleBillboards;
    private Transform spawnTransform;

    /// <summary>
    /// SpawnOneParticle sets HOMINGMISSILING and KillParticle sets INACTIVE.
    /// </summary>
    private enum ParticleState_NSE
    {
        INACTIVE,
        HOMINGMISSILING,
        DOCKED,
        FADE_IN,
        FADE_OUt
    }

    private class Particle_NSE
    {
        public ParticleState_NSE state;
        public Billboard billboard;

        public Vector3 direction;
        public float speed;
        /// <summary>
        /// Downward speed built up since spawn, reset to zero by SpawnOneParticle.
        /// </summary>
        public float gravity;

        public float timeOffset;
        /// <summary>
        /// Absolute pausable time at which Update kills the particle, not a duration.
        /// </summary>
        public float lifeTime;
    }

    private Particle_NSE[] particles;

    /// <summary>
    /// Passed unchanged with every billboard to AddBillboardFast.
    /// </summary>
    private Vector2[] uVTemplate = new Vector2[] {
		new Vector2 (0.0f, 1.0f),
		new Vector2 (0.25f, 1.0f),
		new Vector2 (0.25f, 0.75f),
		new Vector2 (0.0f, 0.75f),

		new Vector2 (0.25f, 1.0f),
		new Vector2 (0.5f, 1.0f),
		new Vector2 (0.5f, 0.75f),
		new Vector2 (0.25f, 0.75f),

		new Vector2 (0.5f, 1.0f),
		new Vector2 (0.75f, 1.0f),
		new Vector2 (0.75f, 0.75f),
		new Vector2 (0.5f, 0.75f),

		new Vector2 (0.75f, 1.0f),
		new Vector2 (1.0f, 1.0f),
		new Vector2 (1.0f, 0.75f),
		new Vector2 (0.75f, 0.75f),


		new Vector2 (0.0f, 0.125f),
		new Vector2 (0.125f, 0.125f),
		new Vector2 (0.125f, 0.0f),
		new Vector2 (0.0f, 0.0f),

		new Vector2 (0.25f, 0.75f),
		new Vector2 (0.5f, 0.75f),
		new Vector2 (0.5f, 0.5f),
		new Vector2 (0.25f, 0.5f),

		new Vector2 (0.5f, 0.75f),
		new Vector2 (0.75f, 0.75f),
		new Vector2 (0.75f, 0.5f),
		new Vector2 (0.5f, 0.5f),

		new Vector2 (0.75f, 0.75f),
		new Vector2 (1.0f, 0.75f),
		new Vector2 (1.0f, 0.5f),
		new Vector2 (0.75f, 0.5f),

		new Vector2 (0.0f, 0.5f),
		new Vector2 (0.25f, 0.5f),
		new Vector2 (0.25f, 0.25f),
		new Vector2 (0.0f, 0.25f),

		new Vector2 (0.25f, 0.5f),
		new Vector2 (0.5f, 0.5f),
		new Vector2 (0.5f, 0.25f),
		new Vector2 (0.25f, 0.25f)
	};


    /// <summary>
    /// Billboard indices handed out in spawn order: particle number k gets entry k modulo the
    /// length, so with 8 entries the 10th particle spawned (counter 9) gets entry 1.
    /// </summary>
    private int[] CurrentScene_GroupOfNutrits = new int[] { 0x02, 0x01, 0x06, 0x07, 0x08, 0x09, 0x04, 0x04, 0x04, 0x04, 0x04, 0x04, 0x04, 0x04, 0x04 };
    private int[] Scene1_GroupOfNutrits = new int[] { 0x02, 0x01, 0x06, 0x07, 0x08, 0x09, 0x04, 0x04 };
    private int[] Scene2_GroupOfNutrits = new int[] { 0x02, 0x06, 0x07, 0x08, 0x09, 0x04, 0x04, 0x04, 0x04, 0x04, 0x04 };
    private int[] Scene3_GroupOfNutrits = new int[] { 0x03, 0x04, 0x07, 0x04, 0x05, 0x04, 0x09, 0x04 };
    private int[] Scene4_GroupOfNutrits = new int[] { 0x02, 0x06, 0x04, 0x04 };
    private int[] Chemo = new int[] { 0x00 };

    private float nextSpawnTime = 0;

    /// <summary>
    /// Cached data for one polyline node and the segment that starts at it; the last node has no
    /// segment, so its length and reciprocals stay zero.
    /// </summary>
    public class SplineNode_N
    {
        public Vector3 position;
        public float length;
        public float oneOverMagnitude;
        public float oneOverSqrMagitude;
    }

    private SplineNode_N[] splineNodes;
    private float splineLengthFull;

    public GameObject spline;

    //------------------------------------------------------
    void Awake()
    {

    }

    //------------------------------------------------------
    void Start()
    {
        //init counter
        numParticles = 0;
        emmitCounter = 0;

        //create an object pool of particles to use
        particles = new Particle_NSE[maxNumParticles];
        // Every pooled particle gets its own Billboard once, and later spawns reuse these objects.
        for (i = maxNumParticles - 1; i >= 0; i--)
        {
            //create one particle
            Particle_NSE p = new Particle_NSE();

            //this particle is inactive, currently
            p.state = ParticleState_NSE.INACTIVE;

            //create the billboard for this particle
            Billboard b = new Billboard();
            b.angle = Random.Range(0, 2047);
            b.angleIdx = Random.Range(0, 15);
			b.billboardIndex = 0;
            b.width = billboardWidth;
            b.height = billboardHeight;
            b.rotCenterX = billboardRotCenterX;
            b.rotCenterY = billboardRotCenterY;

            //register the billboards in the particle
            p.billboard = b;

            //register the particle
            particles[i] = p;
        }

        //check for the billboards
        if (!billboardObject)
        {
            // Only logs; Start goes on to the next line regardless.
            Debug.LogError("BillboardObject not set! GameObject = " + gameObject);
        }

        //get its attached billboard thingy
        particleBillboards = billboardObject.GetComponent<ParticleBillboards>();

        if (!particleBillboards)
        {
            Debug.LogError("ParticleBillboards not found! GameObject = " + gameObject);
        }

        spawnTransform = this.transform;

        nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);

        pausableTime = 0;
        timeDeltaTime = 0;

        // Must run before any spawn, since EmmitOnSplineV2 reads splineNodes and splineLengthFull.
        LoadSpline();
    }
    public void LoadSpline()
    {
        if (spline == null)
            Debug.LogError("Error, LysinEmitter.js: please attach a spline");

        int n;
        // The result includes the spline object's own Transform at index 0, which is why nodes are
        // read from index 1; 4 children give 5 transforms, 4 nodes and 3 segments.
        Transform[] temp = spline.GetComponentsInChildren<Transform>();

        splineNodes = new SplineNode_N[temp.Length - 1];

        for (n = 0; n < temp.Length - 1; n++)
        {
            splineNodes[n] = new SplineNode_N();
            splineNodes[n].position = temp[n + 1].transform.position;
        }


        splineLengthFull = 0;

        // A segment whose two nodes coincide gets length 0 and infinite reciprocals.
        for (n = 0; n < splineNodes.Length - 1; n++)
        {
            splineNodes[n].length = (splineNodes[n + 1].position - splineNodes[n].position).magnitude;
            splineLengthFull += splineNodes[n].length;
            splineNodes[n].oneOverSqrMagitude = 1 / (splineNodes[n + 1].position - splineNodes[n].position).sqrMagnitude;
            splineNodes[n].oneOverMagnitude = 1 / (splineNodes[n + 1].position - splineNodes[n].position).magnitude;
        }
    }

    //------------------------------------------------------
    void Update()
    {
        // Rounds to the nearest integer, so a slider value of 2.3 gives 5 spawns per batch.
        numSimultanousSpawns = Mathf.RoundToInt(MicroNutrientSlider.actualValue * 2);

        doPause = GlobalControl.isPaused;

        pausableTimeOld = pausableTime;


        if (!doPause) pausableTime += Time.deltaTime;
        timeDeltaTime = pausableTime - pausableTimeOld;


        if (MaxEmmitAngle != lastMaxEmmitAngle)
        {
            tanMaxEmmitAngle = Mathf.Tan(MaxEmmitAngle * Mathf.PI / 180);
            lastMaxEmmitAngle = MaxEmmitAngle;
        }

        // With the default gravity of 0.001 this gives 0.1, so after one second of pausable time a
        // particle falls at about 0.1 units per second on top of its own motion.
        gravityFix = 100 * gravity;
        if (pausableTime >= nextSpawnTime)
        {
            if (doSpawn)
            {
                // Each call can fail silently once the pool is full, so a batch may produce fewer
                // particles than requested.
                for (i = numSimultanousSpawns - 1; i >= 0; i--)
                {
                    SpawnOneParticle(0.0f);
                }

            }
            nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
        }

        //reset billboard counter
        particleBillboards.StartBillboardsFast(billboardWidth, billboardHeight, billboardRotCenterX, billboardRotCenterY);

        //loop through all particles
        for (i = numParticles - 1; i >= 0; i--)
        {
            particle = particles[i];

            vSpeed = particle.direction * particle.speed * timeDeltaTime;

            // Speed is raised before it is applied, so gravity acts already within the frame it is
            // added.
            particle.gravity += gravityFix * timeDeltaTime;
            vSpeed.y -= particle.gravity * timeDeltaTime;

            // The billboard is submitted at its position before this frame's step, so the drawn
            // position trails the simulation by one step.
            particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
            particle.billboard.pos += vSpeed;

            if (pausableTime >= particle.lifeTime) KillParticle(i);
        }
        particleBillboards.EndBillboardsFast();
    }

    /// <summary>
    /// Scratch fields shared by the methods below; values stay between calls, and
    /// GetDirectionOnSpline relies on bestDir left by EmmitOnSplineV2.
    /// </summary>
    Particle_NSE particle;
    Vector3 vSpeed;
    float gravityFix;
    float speed;
    Vector3 vDist;
    float distPow2;
    float t;
    float frameSpeed;
    int pIdx;
    Particle_NSE tmpParticle;

    //------------------------------------------------------
    public void SpawnOneParticle(float timeOffset)
    {
        if (numParticles >= maxNumParticles) return;

        //get a particle for recycling
        particle = particles[numParticles];

        //set his state as alive
        particle.state = ParticleState_NSE.HOMINGMISSILING;

        // emmitCounter only grows, so after SetScene the cycle continues from the current count
        // modulo the new length.
        particle.billboard.billboardIndex = CurrentScene_GroupOfNutrits[emmitCounter % CurrentScene_GroupOfNutrits.Length];

        emmitCounter++;

        //set random position
        particle.timeOffset = timeOffset;
        // Must come before GetDirectionOnSpline, because this call sets bestDir from the segment
        // the point lies on.
        particle.billboard.pos = EmmitOnSplineV2(); // calculate random in function


        particle.direction = GetDirectionOnSpline(); // use the randomness
        particle.speed = Random.Range(minParticleSpeed, maxParticleSpeed);
        particle.gravity = 0;

        particle.lifeTime = pausableTime + Random.Range(minLifeTime, maxLifeTime);

        numParticles++;
    }

    //------------------------------------------------------
    public void KillParticle(int idx)
    {
        // Swaps the dead particle with the last live one, so live particles stay packed in slots 0
        // to numParticles-1 and the dead one becomes the next to reuse.
        if (numParticles > 1)
        {
            tmpParticle = particles[idx];
            particles[idx] = particles[numParticles - 1];
            particles[numParticles - 1] = tmpParticle;

            particles[numParticles - 1].state = ParticleState_NSE.INACTIVE;
        }
        numParticles--;
    }
    Vector3 p1, p2, pb, pBest;
    float eDistPow2, eBestDistPow2;



    //------------------------------------------------------
    public Vector3 EmmitOnSpline(Vector3 pt)
    {
        pBest = splineNodes[splineNodes.Length - 1].position;
        eBestDistPow2 = (pBest - pt).sqrMagnitude;

        for (j = splineNodes.Length - 2; j >= 0; j--)
        {
            p1 = splineNodes[j].position;
            p2 = splineNodes[j + 1].position;
            //calculate intercept
            t = Vector3.Dot(pt - p1, p2 - p1) * splineNodes[j].oneOverSqrMagitude;
            if (t >= 0 && t < 1f)
            {
                pb = p1 + t * (p2 - p1);
                eDistPow2 = (pb - pt).sqrMagnitude;

                //update best
                if (eDistPow2 < eBestDistPow2)
                {
                    eBestDistPow2 = eDistPow2;
                    pBest = pb;
                }
            }

            //check first edge node:
            eDistPow2 = (p1 - pt).sqrMagnitude;
            if (eDistPow2 < eBestDistPow2)
            {
                eBestDistPow2 = eDistPow2;
                pBest = p1;
            }
        }
        return pBest;
    }
    float randomLength, lengthSum;
    int bestJ;
    Vector3 bestDir;

    //------------------------------------------------------
    public Vector3 EmmitOnSplineV2()
    {
        // Stays a little short of the full length so that some segment's running sum always
        // exceeds it.
        randomLength = Random.Range(0.0f, splineLengthFull - 0.0001f);

        lengthSum = 0;
        pBest = splineNodes[0].position;
        for (j = 0; j < splineNodes.Length - 1; j++)
        {
            //calculate random point

            if (randomLength < splineNodes[j].length + lengthSum)
            {
                // Segments of length 2 and 3 with randomLength 3.5: the first check fails (3.5 <
                // 2), lengthSum becomes 2, the second passes (3.5 < 5), and t = 0.75 on the second
                // segment.
                t = (randomLength - lengthSum) / splineNodes[j].length;
                pBest = splineNodes[j].position + t * (splineNodes[j + 1].position - splineNodes[j].position);
                // The segment direction, made unit length, is the normal the emit direction must
                // be perpendicular to.
                bestDir = GetRandomDirection(pBest, (splineNodes[j + 1].position - splineNodes[j].position) * splineNodes[j].oneOverMagnitude);
                break;
            }
            lengthSum += splineNodes[j].length;
        }

        return pBest;

    }

    public Vector3 GetDirectionOnSpline()
    {
        // Forces the direction upward, or level, before any height scaling.
        if (bestDir.y < 0) bestDir.y *= -1;

        if (EmittingHeightScale != 1.0f)
        {
            bestDir.y *= EmittingHeightScale;
            bestDir /= bestDir.magnitude;
        }
        return bestDir;
    }


    Vector3 newDir, newTargetPos;
    //------------------------------------------------------
    Vector3 newPos;
    //------------------------------------------------------
    public Vector3 GetRandomDirection(Vector3 s, Vector3 n)
    {
        // Picks two random components and solves the third from dot(newPos, n) = 0, dividing by
        // n's largest component so the divisor is never the smallest one.
        do
        {
            if (Mathf.Abs(n.x) > Mathf.Abs(n.y))
            {
                if (Mathf.Abs(n.x) > Mathf.Abs(n.z))
                {
                    newPos.y = Random.Range(-1f, 1f);
                    newPos.z = Random.Range(-1f, 1f);
                    newPos.x = -(n.y * newPos.y + n.z * newPos.z) / n.x;
                }
                else
                {
                    newPos.x = Random.Range(-1f, 1f);
                    newPos.y = Random.Range(-1f, 1f);
                    newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
                }
            }
            else
            {

                if (Mathf.Abs(n.y) > Mathf.Abs(n.z))
                {
                    newPos.x = Random.Range(-1f, 1f);
                    newPos.z = Random.Range(-1f, 1f);
                    newPos.y = -(n.x * newPos.x + n.z * newPos.z) / n.y;
                }
                else
                {
                    newPos.x = Random.Range(-1f, 1f);
                    newPos.y = Random.Range(-1f, 1f);
                    newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
                }
            }

        }
        while (Mathf.Abs(newPos.y / Mathf.Sqrt(newPos.x * newPos.x + newPos.z * newPos.z)) > tanMaxEmmitAngle);
        return newPos / newPos.magnitude;
    }


    //------------------------------------------------------
    public void SetScene(int sceneNr)
    {
        int[] tmp;
        switch (sceneNr)
        {
            case -1: tmp = Chemo;
                break;
            case 0: tmp = Scene1_GroupOfNutrits;
                break;
            case 1: tmp = Scene2_GroupOfNutrits;
                break;
            case 2: tmp = Scene3_GroupOfNutrits; 
                break;
            default: tmp = Scene1_GroupOfNutrits;
                break;
        }

        // Copies the chosen list into a new array instead of sharing the reference.
        CurrentScene_GroupOfNutrits = new int[tmp.Length];
        for (i = 0; i < tmp.Length; i++)
        {
            CurrentScene_GroupOfNutrits[i] = tmp[i];
        }
    }
    public void SetNumSimultanousSpawnsMicronutrient(int num)
    {
		numSimultanousSpawns = num;
        Debug.Log("hier mal checken");
		MicroNutrientSlider.instance.sliderValue = numSimultanousSpawns;
    }

    /// <summary>
    /// Only drops the live count; particles keep their data until reused, and none are drawn from
    /// the next Update on.
    /// </summary>
    public void Clear()
    {
        numParticles = 0;
    }


    /// <summary>
    /// Shared loop counters: Update and Start use i while the spawn path uses j, so a spawn inside
    /// Update's loop leaves i untouched.
    /// </summary>
    int i, j, emmitCounter;
    int debug =0;

}
