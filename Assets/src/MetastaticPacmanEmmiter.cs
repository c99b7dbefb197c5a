using UnityEngine;
using System;

/*
 * ParticleEmmiter class provides periodic spawning in a cone shaped area,
 * movement of the particles and accumulates quad meshes for the vertex, uv and 
 * triangle arrays for ParticleMeshBillboards
*/
public class MetastaticPacmanEmmiter : MonoBehaviour 
{
    public GameObject billboardObject;                                  // the GameObject with the ParticleBillboard script

    ////////////////////////////////////////////////////////////////////////////
    // Spawn area (cone) setup
    public int maxNumParticles = 1000;                                      // maximum amount of particles including inactive particles

    public float minSpawnDelay = 0.1f;                                      // min time between spawns
    public float maxSpawnDelay = 0.2f;                                      // max time between spawns

    public int numSimultanousSpawns = 16;                                   // simultanous spawns

    public float SpawnRadius = 0.3f;                                        // size of sphere area around spawntarget
                                                                            // particles are emmitted either out of this
                                                                            // radius or out of a cone spawned here

    public float SpawnAngle = 45f;                                          // maximum angle of the spawncone
    public float SpawnOuterAngle = 65f;                                     // minimal angle of spawncone

    private int numParticles;                                               // total amount of particles
    private ParticleBillboards particleBillboards;                          // reference to the GameObject with the ParticleBillboard script
    private Transform spawnTransform;                                       // point of coordinate system in mid of emmitter cone
    public  bool doSpawn = false;                                           // enables spawning
    public Vector3 SpawnTarget;                                             // point the emmiter cone aims at

    public bool doPause = false;
    private float pausableTime = 0f;
    private float pausableTimeOld = 0f;
    private float timeDeltaTime = 0f;

    private float nextSpawnTime;                                            // time of the next spawn

    ////////////////////////////////////////////////////////////////////////////
    // Working variables

    private int i;
    private int j;
    private int count;
    public int numPacmansOnSurface;                                         // amount of wobbling pacmans in the current frame
    private ParticleX_MS particle;
    private Vector3 vSpeed;
    private float speed;
    private Vector3 vDist;
    private float distPow2;
    private Vector3 newDir;
    private Vector3 newTargetPos;
    private float t;
    private float frameSpeed;
    private int pIdx;
    private ParticleX_MS tmpParticle;
    private Vector3 n;
    private float dirLen;
    private Vector3 v;
    private Vector3 vDir;
    private Vector3 newPos;
    private RaycastHit hit;
    private Ray ray;
    private int xUV;
    private int yUV;
    private Vector2 uvTemp;


    ////////////////////////////////////////////////////////////////////////////
    // Billboard setup

    public float billboardWidth = 0.1f;                                     // quad width
    public float billboardHeight = 0.1f;                                    // quad height
    public float billboardRotCenterX = 0.05f;                               // center for rotation
    public float billboardRotCenterY = 0.05f;

    public float minParticleSpeed = 2f;                                           // min speed particles fly in Units per Second
    public float maxParticleSpeed = 2f;

    public float WobblingSpeed = 40f;                                       // the speed particles wobble on surface in Units per Second
    public float minWobbleRange = 10f;                                       // min distance around target position of the new desired wobble position
    public float maxWobbleRange = 10f;                                       // max distance around target position of the new desired wobble position

    public float orbitEscapeMaxLifeTime = 1f;                        // max time a particle needs to escape on collagen network disappearance at stones position

    public float minLifeTime = 3f;                                          // min particle life time
    public float maxLifeTime = 3f;                                          // max particle life time

    public float collagenOffsetFactor = 1.02f;                              // number for particle position setting if over the surface (dist * collagenOffsetFactor)

    ////////////////////////////////////////////////////////////////////////////
    // Collision Detection : Setup

    public GameObject collisionObject;                                      // GameObject with collider to be checked for collissions
    private Collider collisionObjectCollider;                               // also collision object
    public int collisionLayerNr = 8;                                        // cutom layer that is used to check for collissions

    public bool collisionInverted;                                          // checks for inverted collissions, e.g. moving of a cup with a bird sitting in it
    public float collisionInvertedRange = 100f;                              // length of inverted ray casting

    ////////////////////////////////////////////////////////////////////////////
    // Pacman Amount Control

    public bool PacmansOnSurfaceControl = false;                            // enables control of the amount of pacmans on the surface
    public int PacmansOnSurfaceSollAmount = 100;                            // the soll amount
    public int maxControlPacmans = 5;                                       // maximum amount of pacmans spawned or killed per frame

    ////////////////////////////////////////////////////////////////////////////
    // Texture Map Disappearance System

    public Texture2D disapearanceTexture;                                   // the texture itself used for mapping alpha values on the colliding surface
    private int disapearanceMapWidth;                                       // map width
    private int disapearanceMapHeight;                                      // map height
    private int disapearanceMapSize;                                        // map size
    private byte[] disapearanceMap = null;                                  // stores the map byte per byte

    public Vector2 disapearanceTextureTiling = new Vector2(0f, 0f);
    public Vector2 disapearanceTextureOffset = new Vector2(0f, 0f);

    int collagenAlphaRef = 0;                                               // stores the value where the collagen network disappears


    /////////////////////////////////////////////////////////////////////////////
    // class definitions
    //
    private enum ParticleStateX_MS {	INACTIVE, HOMINGMISSILING, WOBBLING, ESCAPEINTOORBIT };

    /// <summary>
    /// Pooled particle; the object is reused, so each spawn must reset every field it relies on.
    /// </summary>
    class ParticleX_MS 
    {
        public ParticleStateX_MS state;                     /// state of the particle
        public Billboard billboard;                         /// position, angle and uvtype needed for creating the structure in the mesh

        public Vector3 direction;                           /// direction it is emmitted out of the area
        public Vector3 targetPos;                           /// position where the particle lands on the surface
        public Vector3 targetOrgPos;                        /// starting position of the particle
        public Vector3 targetNormal;                        /// normal of the colliding surface where the particle lands

        public float speed;                                 /// speed the particle has
        public float gravity;                               /// gravitation value to make a parabolic curve
        public float timeOffset;                            /// timing control to determine the spawning time

        public float lifeTime = 0;                          /// life time the particle exists

        public int texelIndex;                              /// the index in the texture to readout if it should disappear

        public bool takenByHomingMissile;                   /// flag to indicate that some missile locked it as target,
                                                            /// to guarantee one missile per one pacman
    }

    /// <summary>
    /// Four UV corners per atlas cell in the order top-left, top-right, bottom-right, bottom-left;
    /// 14 cells in all.
    /// </summary>
    private UnityEngine.Vector2[] uVTemplate =
    {
        new Vector2(0f, 1f),
        new Vector2(0.25f, 1f),
        new Vector2(0.25f, 0.75f),
        new Vector2(0f, 0.75f),

        new Vector2(0.25f, 1f),
        new Vector2(0.5f, 1f),
        new Vector2(0.5f, 0.75f),
        new Vector2(0.25f, 0.75f),

        new Vector2(0.5f, 1f),
        new Vector2(0.75f, 1f),
        new Vector2(0.75f, 0.75f),
        new Vector2(0.5f, 0.75f),

        new Vector2(0.75f, 1f),
        new Vector2(1f, 1f),
        new Vector2(1f, 0.75f),
        new Vector2(0.75f, 0.75f),

        new Vector2(0f, 0.125f),
        new Vector2(0.125f, 0.125f),
        new Vector2(0.125f, 0f),
        new Vector2(0f, 0f),

        new Vector2(0.25f, 0.75f),
        new Vector2(0.5f, 0.75f),
        new Vector2(0.5f, 0.5f),
        new Vector2(0.25f, 0.5f),

        new Vector2(0.5f, 0.75f),
        new Vector2(0.75f, 0.75f),
        new Vector2(0.75f, 0.5f),
        new Vector2(0.5f, 0.5f),

        new Vector2(0.75f, 0.75f),
        new Vector2(1f, 0.75f),
        new Vector2(1f, 0.5f),
        new Vector2(0.75f, 0.5f),

        new Vector2(0f, 0.5f),
        new Vector2(0.25f, 0.5f),
        new Vector2(0.25f, 0.25f),
        new Vector2(0f, 0.25f),

        new Vector2(0.25f, 0.5f),
        new Vector2(0.5f, 0.5f),
        new Vector2(0.5f, 0.25f),
        new Vector2(0.25f, 0.25f),

        new Vector2(0.25f, 0.125f),
        new Vector2(0.375f, 0.125f),
        new Vector2(0.375f, 0f),
        new Vector2(0.25f, 0f),

        new Vector2(0.375f, 0.125f),
        new Vector2(0.5f, 0.125f),
        new Vector2(0.5f, 0f),
        new Vector2(0.375f, 0f),

        new Vector2(0f, 0.125f),
        new Vector2(0.125f, 0.125f),
        new Vector2(0.125f, 0f),
        new Vector2(0f, 0f),

        new Vector2(0.125f, 0.125f),
        new Vector2(0.25f, 0.125f),
        new Vector2(0.25f, 0f),
        new Vector2(0.125f, 0f)
    };

    /// <summary>
    /// Allocated once in Start. Slots below numParticles are live and the rest free; KillParticle
    /// keeps the live ones packed at the front.
    /// </summary>
    private ParticleX_MS[] particles;                                       // stores all particles

    public void Awake()
	{
	}

	// Use this for initialization
	public void Start ()
    {
        numParticles = 0;

        particles = new ParticleX_MS[maxNumParticles];

        // Every pool object is made here, so spawning never allocates. Integer Random.Range
        // excludes its upper bound: angle lands in 0..2046 and angleIdx in 0..14.
        for (i = maxNumParticles - 1; i >= 0; i--)
        {
            ParticleX_MS p = new ParticleX_MS();
            p.state = ParticleStateX_MS.INACTIVE;

            Billboard b = new Billboard();
            b.angle = UnityEngine.Random.Range(0, 2047);
            b.angleIdx = UnityEngine.Random.Range(0, 15);
            b.billboardIndex = 12;
            b.width = billboardWidth;
            b.height = billboardHeight;
            b.rotCenterX = billboardRotCenterX;
            b.rotCenterY = billboardRotCenterY;

            p.billboard = b;
            particles[i] = p;
        }

        if (billboardObject == null) Debug.LogError("BillboardObject not set! GameObject = " + this.gameObject);
        particleBillboards = (ParticleBillboards)billboardObject.GetComponent(typeof(ParticleBillboards));
        if (particleBillboards == null) Debug.LogError("ParticleBillboards not found! GameObject = " + this.gameObject);


        if (collisionObject)
        {
            SetCollisionObject(collisionObject);
        }


        spawnTransform = this.transform;

        InitDisapearanceMap(disapearanceTexture);

        nextSpawnTime = pausableTime + UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay);

        pausableTime = 0;
        timeDeltaTime = 0f;

    }
	
	// Update is called once per frame
    public void Update()
    {
        // An object named EmmiterTarget must exist; its position is re-read every frame, so moving
        // it re-aims new spawns.
        GameObject EmmiterTargetGameObject = GameObject.Find("EmmiterTarget");
        SpawnTarget = EmmiterTargetGameObject.transform.position;

        pausableTimeOld = pausableTime;
        if (!doPause)
        {
            pausableTime += Time.deltaTime;
        }
        // Zero while paused: particles stop moving and, since pausableTime also stops, no lifetime
        // runs out.
        timeDeltaTime = pausableTime - pausableTimeOld;

        // Spawn
        if (pausableTime >= nextSpawnTime)
        {
            if (doSpawn)
            {
                // Each tick spawns this many; once the pool is full the extra spawns are silently
                // dropped.
                for (i = numSimultanousSpawns - 1; i >= 0; i--)
                {
                    SpawnOneParticle(0f,timeDeltaTime);
                }
            }

            nextSpawnTime = pausableTime + UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay);
        }


        // Update
        particleBillboards.StartBillboardsFast(billboardWidth, billboardHeight, billboardRotCenterX, billboardRotCenterY);

        numPacmansOnSurface = 0;
        // Runs backwards because KillParticle moves the last live particle into slot i; that one
        // was already handled this frame, so none is updated twice or skipped.
        for (i = numParticles - 1; i >= 0; i--)
        {
            particle = particles[i];

            // Taken before the direction changes below, so this frame's step still uses the old
            // direction and speed.
            vSpeed = particle.direction * particle.speed * timeDeltaTime;

            // check for target reached
            if (particle.state == ParticleStateX_MS.HOMINGMISSILING || particle.state == ParticleStateX_MS.WOBBLING)
            {
                vDist = particle.targetPos - particle.billboard.pos;
                distPow2 = vDist.x * vDist.x + vDist.y * vDist.y + vDist.z * vDist.z;

                // Squared distances avoid a square root. Speed 2 and a 0.02 s frame give a step of
                // 0.044, so the target counts as reached within 0.044 units.
                frameSpeed = particle.speed * timeDeltaTime * 1.1f; // prevent flipping back => tolerant 10% more speed
                if ( distPow2 < (frameSpeed * frameSpeed) )
                {
                    // Wobbling particles hit this again on every arrival and get a fresh wobble
                    // target each time.
                    particle.state = ParticleStateX_MS.WOBBLING;         

                                                                         // distribute wobbling pacmans
                    particle.billboard.angleIdx =  UnityEngine.Random.Range(0, 15);

                    SetNewWobbleOffset(i);
                }


                // With collagenAlphaRef 0 this check is off; the spawn-time check still runs.
                // Escaping particles move along -targetNormal and die within
                // orbitEscapeMaxLifeTime.
                if ( collagenAlphaRef != 0 && IsUVMapAlphaFaded(particle.texelIndex) )   // in this case (wobbling pacmen on surface) we assume, that they escape when the surface becomes transparent due to the decay of the collagen
                {
                    particle.state = ParticleStateX_MS.ESCAPEINTOORBIT;
                    particle.lifeTime = pausableTime + UnityEngine.Random.Range(0, orbitEscapeMaxLifeTime);
                    particle.direction = -particle.targetNormal;
                    particle.speed = UnityEngine.Random.Range(minParticleSpeed, maxParticleSpeed);
                }


                // Wobbling particles re-aim at their target every frame; escaping ones keep their
                // direction.
                if (particle.state == ParticleStateX_MS.WOBBLING)
                {
                    newDir = particle.targetPos - particle.billboard.pos;
                    newDir /= newDir.magnitude;
                    particle.direction = newDir;
                }
            }
            ////

            particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
            // The quad is added before this move, so it is drawn at the frame's starting position.
            particle.billboard.pos += vSpeed;

            // lifeTime is an absolute time on the pausable clock.
            if (pausableTime >= particle.lifeTime)
            {
                KillParticle(i);
            }
            else
            {
                if (particle.state == ParticleStateX_MS.WOBBLING)
                {
                    // Only survivors count, and the count drives the surface control below.
                    numPacmansOnSurface++;
                }
            }
        }
        particleBillboards.EndBillboardsFast();

        if (PacmansOnSurfaceControl)
        {
            if (numPacmansOnSurface != PacmansOnSurfaceSollAmount)
            {
                ControlPacmansAmountOnSurface();
            }
        }
    }


    // spawn one particle in spawn direction shared in cone shape
    public bool SpawnOneParticle(float timeOffset,float timeDeltaTime)
    {
        // Takes the first free slot; returns false and changes nothing when the pool is full.
        if (numParticles >= maxNumParticles)
        {
            return false;        
        }

        particle = particles[numParticles];
        particle.state = ParticleStateX_MS.HOMINGMISSILING;
        // Integer range: 10 or 11.
        particle.billboard.billboardIndex = UnityEngine.Random.Range(10, 12);
        particle.timeOffset = timeOffset;

        // Order matters: EmmitInCone aims from the spawn position and stores vDir, which
        // GetDirectioninCone returns, so no other EmmitInCone call may come between them.
        particle.billboard.pos = OffsetSpawnPostion();
        particle.targetPos = EmmitInCone(particle.billboard.pos, 0f, SpawnAngle);
        particle.direction = GetDirectioninCone();

        particle.speed = UnityEngine.Random.Range(minParticleSpeed, maxParticleSpeed);
        particle.gravity = 0f;

        // Advances along the path by up to maxSpawnDelay seconds of flight so a burst does not
        // start in one plane; speed 2 and 0.2 s give up to 0.4 units.
        particle.billboard.pos += particle.direction * particle.speed * UnityEngine.Random.Range(0f, maxSpawnDelay);

        particle.lifeTime = pausableTime + UnityEngine.Random.Range(minLifeTime, maxLifeTime);

        if (collisionObject)
        {
            // Sets the hit field that GetCollisionNormal and GetTextureUV read, so it must come
            // first. A miss gives an infinite target, which is never reached, so the particle
            // flies until its lifetime ends.
            particle.targetPos = GetCollisionTargetPos(particle.billboard.pos, particle.direction);                // get landing point of the particle

            particle.targetNormal = GetCollisionNormal();                                                           // get the normal of the surface
                                                                                                                    // and rotate the particle

            particle.texelIndex = GetTextureUV();                                                                   // get the index within the texture to determine whether 
                                                                                                                    // it should be remvoed due to a decayed alpha layer
        }

        // A landing spot already faded sends the particle off at once with a short lifetime and an
        // unreachable target.
        if (IsUVMapAlphaFaded(particle.texelIndex))
        {
            particle.state = ParticleStateX_MS.ESCAPEINTOORBIT;
            particle.lifeTime = pausableTime + UnityEngine.Random.Range(0, orbitEscapeMaxLifeTime);
            particle.targetPos = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        }
        // Wobble offsets are measured from this point.
        particle.targetOrgPos = particle.targetPos;

        // Reset because the slot may have been claimed in a previous life.
        particle.takenByHomingMissile = false;

        numParticles++;
        return true;
    }


    // killing a particles having exceeded their life time
    public void KillParticle(int idx)
    {
        
        // Swaps rather than drops, so the pool object stays and can be reused.
        if (numParticles > 1)
        {
            tmpParticle = particles[idx];
            particles[idx] = particles[numParticles - 1];
            particles[numParticles - 1] = tmpParticle;
            particles[numParticles - 1].state = ParticleStateX_MS.INACTIVE;
        }

        // With one live particle only the count drops; its state is not set to INACTIVE.
        if (numParticles > 0) numParticles--;
    }


    // offsetting spawning point inside a sphere
    public Vector3 OffsetSpawnPostion()
    {
        // Requires SpawnTarget to differ from the emitter position, or the division yields NaN.
        // The result lies SpawnRadius from the emitter, in the plane square to the aim.
        n = SpawnTarget - spawnTransform.position;
        dirLen = n.magnitude;
        n /= dirLen;

        v = GetRandomOrthogonalDirection(n);

        return spawnTransform.position + SpawnRadius * v;
    }


    // EMitter Cone formation resulting in a target position with the orientation having the angle between minAngle and maxAngle
    // the angles are calculated from the normal of a circle in the distance of the SpawnTarget
    // the angle is increased by the given min/maxAngle
    public Vector3 EmmitInCone(Vector3 spawnPosition, float minAngle, float maxAngle)
    {
        n = SpawnTarget - spawnTransform.position;
        dirLen = n.magnitude;
        n /= dirLen;

        v = GetRandomOrthogonalDirection(n);
        // Half the cone angle: with the target 10 units away and 45°, the offset is 10 × tan 22.5°
        // ≈ 4.14 units.
        v *= dirLen * Mathf.Tan(UnityEngine.Random.Range(minAngle, maxAngle) * 0.5f * Mathf.PI / 180f);    // 0.5f => because tangens calculation is not devided by antipode
        v += SpawnTarget;

        // Stored for GetDirectioninCone; any later call overwrites it.
        vDir = v - spawnPosition;
        vDir /= vDir.magnitude;

        return v;
    }


    // Direction seen from the emmiter cone
    public Vector3 GetDirectioninCone()
    {
        return vDir;
    }


    // setting a new target to the emmited pacmen on the surface for noise reducing
    public void SetNewWobbleOffset(int idx)
    {
        // The wobble target lies in the surface plane, between minWobbleRange and maxWobbleRange
        // from the landing point.
        v = GetRandomOrthogonalDirection(particles[idx].targetNormal);
        particles[idx].targetPos = particles[idx].targetOrgPos + v * UnityEngine.Random.Range(minWobbleRange, maxWobbleRange);

        newDir = particles[idx].targetPos - particles[idx].billboard.pos;
        newDir /= newDir.magnitude;
        particles[idx].direction = newDir;

        particles[idx].speed = WobblingSpeed;
    }


    // provide an orthogonal directions to a given one
    public Vector3 GetRandomOrthogonalDirection(Vector3 n)
    {
        ////////////////////////////////////////////////////////////////////////
        if (Mathf.Abs(n.x) > Mathf.Abs(n.y))
        {
            // set y and z randomly, calculate x

            if (Mathf.Abs(n.x) > Mathf.Abs(n.z))
            {
                // Each branch solves n · v = 0 for the largest component of n, so the divisor is
                // nonzero for any nonzero n; n = (1, 0, 0) gives v = (0, y, z) normalised.
                newPos.y = UnityEngine.Random.Range(-1f, 1f);
                newPos.z = UnityEngine.Random.Range(-1f, 1f);

                newPos.x = -(n.y * newPos.y + n.z * newPos.z) / n.x;
            }

            // set x and y randomly, calculate z
            else
            {
                newPos.x = UnityEngine.Random.Range(-1f, 1f);
                newPos.y = UnityEngine.Random.Range(-1f, 1f);

                newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
            }
        } 

        ////////////////////////////////////////////////////////////////////////
        else if (Mathf.Abs(n.y) > Mathf.Abs(n.z))
        {
            // set x and z randomly, calculate y

            newPos.x = UnityEngine.Random.Range(-1f, 1f);
            newPos.z = UnityEngine.Random.Range(-1f, 1f);

            newPos.y = -(n.x * newPos.x + n.z * newPos.z) / n.y;

        }
        // set x and y randomly, calculate z
        else
        {
            newPos.x = UnityEngine.Random.Range(-1f, 1f);
            newPos.y = UnityEngine.Random.Range(-1f, 1f);

            newPos.z = -(n.x * newPos.x + n.y * newPos.y) / n.z;
        }


        // normalization of direction
        return newPos / newPos.magnitude;
    }


    // function that detects where the emitted pacman fall onto the platform
    public Vector3 GetCollisionTargetPos(Vector3 pos, Vector3 dir)
    {
        if (!collisionInverted)
        {
            ray.origin = pos;
            ray.direction = dir;
        }
        else
        {
            // Casts back from a point collisionInvertedRange ahead, so the surface is hit from its
            // far side, e.g. the inside of a cup.
            ray.origin = pos + dir * collisionInvertedRange;
            ray.direction = -dir;
        }


        // Layer mask plus collider check: only collisionObject counts, and another collider on
        // that layer in front gives a miss.
        if ((Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << collisionLayerNr)) &&  collisionObjectCollider == hit.collider)
        {
            // Lands slightly beyond the hit point: a hit 5 units from pos with factor 1.02 gives a
            // target 5.1 units away.
            return collagenOffsetFactor * (hit.point - pos) + pos;
        }
        else
        {
            return new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        }
    }


    // function that detects the normal of the platform, where the pacmen fall onto
    public Vector3 GetCollisionNormal()
    {
        if (!collisionInverted)
        {
            // Reads the hit of the last raycast; flipped for inverted casts, which hit the surface
            // from the other side.
            return hit.normal;
        }
        else
        {
            return -hit.normal;
        }
    }


    // function that detects which uv mapping index the pacman encounters when falling onto the plane=
    public int GetTextureUV()
    {
        // textureCoord is only filled for MeshColliders. With the default tiling (0, 0) every hit
        // maps to the texel at the offset.
        uvTemp.x = hit.textureCoord.x * disapearanceTextureTiling.x + disapearanceTextureOffset.x;
        uvTemp.y = hit.textureCoord.y * disapearanceTextureTiling.y + disapearanceTextureOffset.y;
        // Clamped then rounded up: u = 0.5 on a 256-wide map gives 127.5, so x = 128. The index is
        // row-major, matching the map fill order.
        xUV = Mathf.CeilToInt(Mathf.Clamp01(uvTemp.x) * (disapearanceMapWidth - 1));
        yUV = Mathf.CeilToInt(Mathf.Clamp01(uvTemp.y) * (disapearanceMapHeight - 1));
        return xUV + yUV * disapearanceMapWidth;
    }


    // set a mapping texture that determines where pacmen shoudl be removed
    public void InitDisapearanceMap(Texture2D newTexture)
    {
        disapearanceTexture = newTexture;
        disapearanceMapSize = 0;

        // A null texture clears the map, so nothing counts as faded.
        if (disapearanceTexture == null) disapearanceMap = null;

        if (disapearanceTexture != null)
        {
            disapearanceMapWidth = disapearanceTexture.width;
            disapearanceMapHeight = disapearanceTexture.height;
            disapearanceMapSize = disapearanceTexture.width * disapearanceTexture.height;
            disapearanceMap = new byte[disapearanceMapSize];

            int x, y;
            int j = 0;
            TextureFormat f = disapearanceTexture.format;
            // Only logged; the map is still filled from the alpha channel.
            if (f != TextureFormat.Alpha8)
            {
                Debug.LogError("Disapearance Texture must be TextureFormat.Alpha8! this one is " + f.ToString());
            }

            for (y = 0; y < disapearanceTexture.height; y++)
            {
                for (x = 0; x < disapearanceTexture.width; x++)
                {
                    // GetPixel needs a readable texture. Alpha is truncated to a byte: 0.5 gives
                    // 127.
                    disapearanceMap[j++] = (byte)(disapearanceTexture.GetPixel(x, y).a * 255);
                }
            }
        }
    }


    // check if the position response the decayed region of the used texture for the collagen network
    public bool IsUVMapAlphaFaded(int texelIndex)
    {
        if (disapearanceMap == null) return false;

        // Indices past the map count as faded.
        if (texelIndex >= disapearanceMapSize)
        {
            return true;
        }

        // Faded when the texel alpha is at or below the reference, so with reference 0 only alpha
        // 0 fades.
        if (disapearanceMap[texelIndex] <= collagenAlphaRef)
        {
            return true;
        }
        return false;
    }


    // increase or decrease the pacmans on the collagen
    public void ControlPacmansAmountOnSurface()
    {
        // Uses this frame's count; newly placed particles are counted next frame.
        if (numPacmansOnSurface < PacmansOnSurfaceSollAmount)
        {
            count = PacmansOnSurfaceSollAmount - numPacmansOnSurface;

            // Capped at maxControlPacmans per frame in either direction.
            if (count > maxControlPacmans) count = maxControlPacmans;
            for (i = count - 1; i >= 0; i--)
            {
                if (SpawnOneParticle(0f, 0f) == true)
                {
                    
                        // Skips the flight: the particle starts on its landing point and wobbles
                        // at once.
                        particles[numParticles - 1].state = ParticleStateX_MS.WOBBLING;
                        particles[numParticles - 1].billboard.pos = particles[numParticles - 1].targetPos;

                        SetNewWobbleOffset(numParticles - 1);
                    
                }
            }

        }
        // remove
        else if (numPacmansOnSurface > PacmansOnSurfaceSollAmount)
        {
            count = numPacmansOnSurface - PacmansOnSurfaceSollAmount;

            if (count > maxControlPacmans) count = maxControlPacmans;
            // Backwards, so the particle swapped into slot i by KillParticle was already checked.
            for (i = numParticles - 1; i >= 0 && count > 0; i--)
            {
                if (particles[i].state == ParticleStateX_MS.WOBBLING) { KillParticle(i); count--; }
            }
        }
    }

    /// ///////////////////////////////////////////////////////////////////7
    /// Additional functionality
    ////////////////////////////////////////////////////

    // returning the spawned particles number
    public int GetNumParticles()
    {
        return numParticles;
    }


    // tracking down a pacman that can be taken by a homing missile
    // the pacmen are delivered in a specific order to achieve short distances
    // - first: wobbling Pacmans, then free flying pacmen in spawning direction
    public int FindTargetParticle()
    {
        // asking for wobbling pacman
        for (i = numParticles - 1; i >= 0; i--)
        {
            // Indices are pool slots; a kill moves the last particle into the freed slot, so an
            // index held across frames may then name another particle or lie past numParticles.
            if (particles[i].state == ParticleStateX_MS.WOBBLING && particles[i].takenByHomingMissile == false)
            {
                particles[i].takenByHomingMissile = true;
                return i;
            }
        }

        // check for remaining pacman
        for (i = numParticles - 1; i >= 0; i--)
        {
            if (particles[i].takenByHomingMissile == false)
            {
                particles[i].takenByHomingMissile = true;
                return i;
            }
        }

        // return a random pacman
        if (numParticles > 0)
        {
            // All particles already claimed: a random one is shared by several missiles.
            i = UnityEngine.Random.Range(0, numParticles);
            particles[i].takenByHomingMissile = true;
            return i;
        }

        // indicating no pacmans available
        return -1;

    }


    // getting the position of a specific pacman
    public Vector3 GetPosOfParticle(int idx)
    {
        if (idx < 0 || idx >= numParticles)
        {
            // Out-of-range indices return an infinite vector rather than throwing.
            return new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        }
        else
        {
            return particles[idx].billboard.pos;
        }
    }


    // delivering the normal of the collagen surface
    public Vector3 GetParticleTargetNormal(int idx)
    {
        if (idx < 0 || idx >= numParticles)
        {
            return new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        }
        else
        {
            // Returns the opposite of the stored surface normal.
            return -particles[idx].targetNormal;
        }
    }


    // set the amount of simultanous spawns
    public void SetNumSimultanousPacmans(int num)
    {
        numSimultanousSpawns = num;
    }

    // enabling spawning of pacmen
    public void SetDoSpawn(bool _doSpawn)
    {
        doSpawn = _doSpawn;
    }

    // set the flyig speed of particles in meter per sec. 
    public void SetSpeed(float _speed)
    {
        // Affects new spawns and escapes; wobbling uses WobblingSpeed.
        minParticleSpeed = _speed;
        maxParticleSpeed = _speed;

    }

    // set the live time of particles on surface
    public void SetLifeTimeRange(UnityEngine.Vector2 lifeTimeRange)
    {
        minLifeTime = lifeTimeRange.x;
        maxLifeTime = lifeTimeRange.y;
    }

    // set the time all present pacmen on surface will leave the system
    public void SetCurrentLifeTimeRange(Vector2 lifeTimeMinMax)
    {
        for (int i = numParticles - 1; i >= 0; i--)
        {
            // Applies to every live particle, whatever its state.
            particles[i].lifeTime = pausableTime + UnityEngine.Random.Range(lifeTimeMinMax.x, lifeTimeMinMax.y);
        }
    }



    // set the maximum value where the pacmen should disappear on the hole map
    public void SetCollagenAlphaRef(float refAlpha)
    {
        // Scaled by 256: 0.5 gives 128, so bytes up to 128 fade; 1 gives 256, above any byte, so
        // every texel fades. 0 turns the in-flight check off.
        collagenAlphaRef = (int)(refAlpha * 256);
    }


    // set the maximum cone angle for emmitting
    public void SetSpawnAngle(float angle)
    {
        SpawnAngle = angle;
    }


    // set the ray casting range for inverted systems, e.g. cup on the ground with untouchable inner surface
    public void SetCollisionInvertedRange(float range)
    {
        collisionInvertedRange = range;
    }


    // set the collision object to be checked
    public void SetCollisionObject(GameObject newCollisionObject)
    {
        collisionObject = newCollisionObject;
        if (collisionObject)
        {
            collisionObjectCollider = (Collider)collisionObject.GetComponent(typeof(Collider));
            if (collisionObjectCollider == null)
            {
                Debug.LogError("collisionObjectCollider is not available");
            }
            // Moves the object onto the raycast layer; changing collisionLayerNr later does not
            // move it again.
            collisionObject.layer = collisionLayerNr;
        }
    }


    // set the texture for hole mapping, the pacmen shoudl be removed
    public void SetHoleMap(Texture2D newTexture)
    {
        InitDisapearanceMap(newTexture);
    }


    // set the invert map of the disappearance
    public void SetHoleMapInverted(Texture2D newTexture)
    {
        InitDisapearanceMap(newTexture);

        for (int i = disapearanceMapWidth * disapearanceMapHeight - 1; i >= 0; i--)
        {
            // Flips each byte, so alpha 0 becomes 255 and the reverse.
            disapearanceMap[i] = (byte)(255 - disapearanceMap[i]);
        }
    }


    // enable or disable the wobbling pacmen amount control
    public void EnablePacmansOnSurfaceControl(bool enable)
    {
        PacmansOnSurfaceControl = enable;
    }


    // set the pacmen amount that stand on the colllagen net
    public void SetOnSurfaceControlAmount(int amount)
    {
        PacmansOnSurfaceSollAmount = amount;
    }


    // set pause of the program for setting all pacmen free
    public void setPause(bool pause)
    {
        doPause = pause;
    }
}
