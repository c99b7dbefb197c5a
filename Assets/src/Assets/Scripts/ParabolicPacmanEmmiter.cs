/*
 * Throws billboard particles from this object along ballistic arcs onto attractor points on a
 * collision surface, then lets them drift around those points until their lifetime runs out. Awake
 * projects each Attractor0, Attractor1 and so on onto the collision object, and Start fills a
 * fixed pool of particles. Update advances its own pausable clock, spawns bursts, moves each live
 * particle and rebuilds all billboards. Live particles occupy indices 0 to numParticles-1, and
 * KillParticle keeps that range packed by swapping with the last one. Public methods let callers
 * pick particles as targets, read their positions, and steer spawning and the on-surface count.
 */
using System;
using UnityEngine;

public class ParabolicPacmanEmmiter : MonoBehaviour
{ 
    public GameObject  billboardObject = null;
	
	/// <summary>
	/// Fixed pool size; once this many particles are live, SpawnOneParticle returns false and the
	/// spawn is dropped.
	/// </summary>
	public int			maxNumParticles = 256;
    private int         numParticles = 0;
    
    public float        minSpawnDelay = 0.1f;
    public float        maxSpawnDelay = 0.2f;
	public bool			doSpawn = true;
    public int          numSimultanousSpawns = 16;
    public float        SpawnMinAngle = 40;
    public float        SpawnMaxAngle = 60;
    public GameObject   Emitter = null;
    public bool         doPause = false;

    /// <summary>
    /// Own clock that only advances while doPause is false; spawn times and lifetimes are measured
    /// on it, and timeDeltaTime is zero while paused, so every particle freezes in place.
    /// </summary>
    private float       pausableTime    = 0.0f;
    private float       pausableTimeOld = 0.0f;
    private float       timeDeltaTime   = 0.0f;
    
    public float Gravity = 0.0981f;
    public float billboardWidth = 0.1f;
    public float billboardHeight = 0.1f;
    public float billboardRotCenterX = 0.05f;
    public float billboardRotCenterY = 0.05f;
    
    public float        minParticleSpeed = 2.0f;
    public float        maxParticleSpeed = 2.0f;
    public float        WobblingSpeed = 0.2f;
    public float        minWobbleRange = 0.1f;
    public float        maxWobbleRange = 0.1f;
    public float        orbitEscapeMaxLifeTime = 1.0f;
    
    public float        minLifeTime = 3.0f;
    public float        maxLifeTime = 3.0f;
    
    public GameObject 	collisionObject = null;
    public float        collagenOffset = 0.025f;
    public int          collisionLayerNr = 13;
    public bool         collisionInverted = false;
    public float        collisionInvertedRange = 100;
	
	private ParticleBillboards particleBillboards;
	private Transform spawnTransform ;
	
	private ParticleX_PAP[] particles ;
	
	
	public void Awake(){
		InitAttractors();
		
	}
	
	public void Start () {
        numParticles = 0;
        emmitCounter = 0;
        particles = new ParticleX_PAP[maxNumParticles];
        
        // Every slot gets its particle and billboard once here; later spawns reuse these objects
        // rather than allocating new ones.
        for(i = maxNumParticles - 1; i >= 0; i--)
        {
            ParticleX_PAP particle = new ParticleX_PAP();
            
            particle.state = ParticleStateX_PAP.INACTIVE;
            
            Billboard billboard = new Billboard();
            // Unity's integer Random.Range excludes its upper bound, so angle is 0 to 2046 and
            // angleIdx is 0 to 14.
            billboard.angle = UnityEngine.Random.Range(0, 2047);
            billboard.angleIdx = UnityEngine.Random.Range(0, 15);
            billboard.billboardIndex = 12;
            billboard.width = billboardWidth;
            billboard.height = billboardHeight;
            billboard.rotCenterX = billboardRotCenterX;
            billboard.rotCenterY = billboardRotCenterY;
            
            particle.billboard = billboard;
            particles[i] = particle;
        }

        if (!billboardObject)
        {
            Debug.LogError("BillboardObject not set! GameObject = " + this.gameObject);
        }

        particleBillboards = billboardObject.GetComponent(typeof(ParticleBillboards)) as ParticleBillboards;

        if (!particleBillboards)
        {
            Debug.LogError("ParticleBillboards not found! GameObject = " + this.gameObject);
        }

        spawnTransform = this.transform;

        nextSpawnTime = pausableTime + UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay);
        pausableTime = 0.0f;
        timeDeltaTime = 0.0f;
    }
	

    
    /// <summary>
    /// UV coordinate list handed unchanged with every billboard to AddBillboardFast.
    /// </summary>
    Vector2[] uVTemplate = new Vector2[] { 
        new Vector2(0.0f, 1.0f), 
        new Vector2(0.25f, 1.0f), 
        new Vector2(0.25f, 0.75f), 
        new Vector2(0.0f, 0.75f),
        
        new Vector2(0.25f, 1.0f), 
        new Vector2(0.5f, 1.0f), 
        new Vector2(0.5f, 0.75f), 
        new Vector2(0.25f, 0.75f),
        
        new Vector2(0.5f, 1.0f), 
        new Vector2(0.75f, 1.0f), 
        new Vector2(0.75f, 0.75f), 
        new Vector2(0.5f, 0.75f),
        
        new Vector2(0.75f, 1.0f), 
        new Vector2(1.0f, 1.0f), 
        new Vector2(1.0f, 0.75f), 
        new Vector2(0.75f, 0.75f),
        
        
        new Vector2(0.0f, 0.125f), 
        new Vector2(0.125f, 0.125f), 
        new Vector2(0.125f, 0.0f), 
        new Vector2(0.0f, 0.0f),
        
        new Vector2(0.25f, 0.75f), 
        new Vector2(0.5f, 0.75f), 
        new Vector2(0.5f, 0.50f), 
        new Vector2(0.25f, 0.50f),
        
        new Vector2(0.5f, 0.75f), 
        new Vector2(0.75f, 0.75f), 
        new Vector2(0.75f, 0.50f), 
        new Vector2(0.5f, 0.50f),
        
        new Vector2(0.75f, 0.75f), 
        new Vector2(1.0f, 0.75f), 
        new Vector2(1.0f, 0.50f), 
        new Vector2(0.75f, 0.50f),
        
        new Vector2(0.0f, 0.50f), 
        new Vector2(0.25f, 0.50f), 
        new Vector2(0.25f, 0.25f), 
        new Vector2(0.0f, 0.25f),
        
        new Vector2(0.25f, 0.50f), 
        new Vector2(0.5f, 0.50f), 
        new Vector2(0.5f, 0.25f), 
        new Vector2(0.25f, 0.25f),
        
        new Vector2(0.25f, 0.125f), 
        new Vector2(0.375f, 0.125f), 
        new Vector2(0.375f, 0.0f),
        
        new Vector2(0.25f, 0.0f), 
        new Vector2(0.375f, 0.125f), 
        new Vector2(0.5f, 0.125f), 
        new Vector2(0.5f, 0.0f),
        
        new Vector2(0.375f, 0.0f), 
        
        new Vector2(0.0f, 0.125f), 
        new Vector2(0.125f, 0.125f), 
        new Vector2(0.125f, 0.0f), 
        new Vector2(0.0f, 0.0f),

        new Vector2(0.125f, 0.125f), 
        new Vector2(0.25f, 0.125f), 
        new Vector2(0.25f, 0.0f), 
        new Vector2(0.125f, 0.0f)      
         
    };

    private Vector3[]   attractors;
    private Vector3[]   attractorsNormal;

    private int         attractorSpawnCounter = 0;
    
    /// <summary>
    /// Loop counters shared by Update, ControlPacmansAmountOnSurface and FindTargetParticle;
    /// anything called from inside one of these loops must leave i untouched.
    /// </summary>
    private int i, j;
    
    private int emmitCounter = 0;
    
    /// <summary>
    /// Recounted in each Update as the live particles still wobbling after the lifetime check;
    /// ControlPacmansAmountOnSurface compares it with PacmansOnSurfaceSollAmount.
    /// </summary>
    public int numPacmansOnSurface = 0;
    public bool PacmansOnSurfaceControl = false;
    public int PacmansOnSurfaceSollAmount = 100;
    public int maxControlPacmans = 5;
    
    /// <summary>
    /// Called from Awake, so the attractor list exists before Start and the first spawn;
    /// GetAttractorPos needs at least one attractor to return a point.
    /// </summary>
    public void InitAttractors()
    {
        int i = 0, num;
        GameObject attractorObject = null;
        
        while(true)
        {
            // Counts objects named Attractor0, Attractor1 and so on, stopping at the first missing
            // number, so a gap hides every attractor after it.
            attractorObject = GameObject.Find("Attractor" + i);
            
            if(!attractorObject)
                break;
            i++;
        }
        
        num = i;
        
        attractors      = new Vector3[num];
        attractorsNormal= new Vector3[num];

        // The collision object sits on collisionLayerNr only while these rays are cast, so the
        // layer mask hits nothing else; afterwards it is set back to layer 0.
        if(collisionObject)
        {
            collisionObject.layer = collisionLayerNr;
        }
        
        for(i = 0; i < num; i++)
        {
            attractorObject = GameObject.Find("Attractor" + i);
            attractors[i] = attractorObject.transform.position;
            attractorObject.renderer.enabled = false;
            
            // Drops each attractor straight down onto the surface; on a miss the position becomes
            // infinite and the normal comes from whichever hit was stored last.
            attractors[i] = GetCollisionTargetPos(attractors[i], new Vector3(0.0f, -1.0f, 0.0f));
            attractorsNormal[i] = GetCollisionNormal();
            
            // Lifts the point off the surface along its normal, by 0.025 units with the default
            // collagenOffset.
            attractors[i] += attractorsNormal[i] * collagenOffset;
        }
        
        if(collisionObject)
        {
            collisionObject.layer = 0;
        }
        
    }


    /// <summary>
    /// Per-slot particle data; targetOrgPos is the surface point the particle lands on, and
    /// targetPos is moved around it while wobbling.
    /// </summary>
    private class ParticleX_PAP
    {
        public ParticleStateX_PAP state;
        public Billboard billboard;
        public Vector3 direction;
        public Vector3 targetPos;
        public Vector3 targetOrgPos;
        public Vector3 targetNormal;
        public Vector3 vSpeed;
        public float speed;
        public float timeOffset;
        public float lifeTime;
        public bool takenByHomingMissile;
    }
    
    /// <summary>
    /// INACTIVE slots lie past numParticles, THROWING particles fly a gravity arc, and WOBBLING
    /// particles drift around their landing point.
    /// </summary>
    private enum ParticleStateX_PAP
    {
        INACTIVE = 0,
        THROWING = 1,
        WOBBLING = 2,
        ESCAPEINTOORBIT = 3
    }
    
    /// <summary>
    /// Time on the pausable clock at which the next burst is spawned.
    /// </summary>
    private float nextSpawnTime = 0.0f;
    
    /// <summary>
    /// Scratch fields are reused by Update and the helpers in place of locals; SpawnOneParticle
    /// also writes particle, so no spawn may happen inside Update's particle loop.
    /// </summary>
    ParticleX_PAP particle;
    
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
    int count;

    public void Update () 
    {
        pausableTimeOld = pausableTime;
        if(!doPause)
            pausableTime += Time.deltaTime;        
        // The clock's change over this frame, zero while paused.
        timeDeltaTime = pausableTime - pausableTimeOld;
    
        // A burst of numSimultanousSpawns particles comes out each time the clock passes
        // nextSpawnTime; with doSpawn false the timer is still rescheduled.
        if(pausableTime >= nextSpawnTime  ) { 
            if( doSpawn){
				for(i = numSimultanousSpawns-1; i >= 0; i--) {
					SpawnOneParticle(0.0f, timeDeltaTime);
				}
			}
            nextSpawnTime = pausableTime + UnityEngine.Random.Range(minSpawnDelay, maxSpawnDelay);
        }
        
        // All billboards are rebuilt every frame: each live particle is added once between
        // StartBillboardsFast and EndBillboardsFast.
        particleBillboards.StartBillboardsFast(billboardWidth, billboardHeight, 
                                                billboardRotCenterX, billboardRotCenterY);
        numPacmansOnSurface = 0;
        
        // Walking downward lets KillParticle swap the last live particle into slot i, because that
        // particle has already been handled this frame.
        for(i = numParticles-1; i >= 0; i--)
        {
            particle = particles[i];
            
            if(particle.state == ParticleStateX_PAP.THROWING)
            {
                // Explicit Euler step: move by the current velocity, then reduce its y part by
                // Gravity times the frame time.
                vSpeed = particle.vSpeed * timeDeltaTime;
                particle.vSpeed.y -= Gravity * timeDeltaTime;
                frameSpeedPow2 = vSpeed.sqrMagnitude;
            }
            else
            {
                // Wobbling moves at constant speed along the stored unit direction.
                vSpeed = particle.direction * particle.speed * timeDeltaTime;
                
                frameSpeed = particle.speed * timeDeltaTime;
                frameSpeedPow2 = frameSpeed * frameSpeed;
            }
            
            if(particle.state == ParticleStateX_PAP.THROWING || particle.state == ParticleStateX_PAP.WOBBLING)
            {
                vDist = particle.targetPos - particle.billboard.pos;
                distPow2 = (vDist.x * vDist.x + vDist.y * vDist.y + vDist.z * vDist.z);
                
                // Arrival test: the squared distance is below 1.1 squared steps, so the target is
                // within about 1.05 of this frame's step length. A throwing particle lands and
                // starts wobbling; a wobbling one picks a new offset point.
                if(distPow2 < frameSpeedPow2 * 1.1f )
                {
                    particle.state = ParticleStateX_PAP.WOBBLING;
                    particle.billboard.angleIdx = UnityEngine.Random.Range(0, 15);
                    SetNewWobbleOffset(i);
                }
                
                if(particle.state == ParticleStateX_PAP.WOBBLING)
                {
                    // Re-aims at the target every frame, so the drift stays on course toward the
                    // current offset point.
                    newDir = particle.targetPos - particle.billboard.pos;
                    newDir = newDir / newDir.magnitude;
                    particle.direction = newDir;
                }
            }
            
            // The billboard is added before this frame's step is applied, so it is drawn at its
            // position from before the move.
            particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
            particle.billboard.pos += vSpeed;
            
            // lebensdauer prüfen und ggf. aussortieren        
            if( pausableTime >= particle.lifeTime )
            {
                // A particle dies once the clock reaches its lifeTime, whatever its state.
                KillParticle(i);
            }
            else if(particles[i].state == ParticleStateX_PAP.WOBBLING)
            {
                numPacmansOnSurface++;
            }
        }
        
        particleBillboards.EndBillboardsFast();
        
        // Correction runs only when enabled and only after the full surface count for this frame
        // is known.
        if( PacmansOnSurfaceControl && numPacmansOnSurface != PacmansOnSurfaceSollAmount)
        {
            ControlPacmansAmountOnSurface();
        }
    }
    
    public void ControlPacmansAmountOnSurface()
    {
        if(numPacmansOnSurface < PacmansOnSurfaceSollAmount)
        {
            // At most maxControlPacmans are added per frame; for example, a target of 100 with 93
            // on the surface and a limit of 5 adds 5 now and the remaining 2 in a later frame.
            count = PacmansOnSurfaceSollAmount - numPacmansOnSurface;
            
            if(count > maxControlPacmans)
                count = maxControlPacmans;
            
            for(i = count-1; i >= 0; i--)
            {
                if(SpawnOneParticle(0.0f, 0.0f))
                {
                    // The new particle sits in the last live slot; it skips the throw and is
                    // placed directly on its landing point, already wobbling.
                    particles[numParticles-1].state = ParticleStateX_PAP.WOBBLING;
                    particles[numParticles-1].billboard.pos = particles[numParticles-1].targetPos;
                    SetNewWobbleOffset(numParticles-1);
                }
            }
        }
        else if(numPacmansOnSurface > PacmansOnSurfaceSollAmount)
        {
            count = numPacmansOnSurface - PacmansOnSurfaceSollAmount;
            
            if(count > maxControlPacmans)
                count = maxControlPacmans;
            
            // Surplus wobbling particles are killed from the top down, again limited to
            // maxControlPacmans per frame.
            for(i = numParticles-1; i >= 0 && count > 0; i--)
            {
                if(particles[i].state == ParticleStateX_PAP.WOBBLING) { KillParticle(i); count--; }
            }
        }
    }
    
    ParticleX_PAP tmpParticle;

	/// <summary>
	/// Takes the first free slot after the live range and launches it on an arc toward the next
	/// attractor in turn; timeOffset is only stored on the particle.
	/// </summary>
	public bool SpawnOneParticle(float timeOffset, float timeDeltaTime)
    {
        if(numParticles >= maxNumParticles)
        {
            return false;
        }
        
        particle = particles[numParticles];
        particle.state = ParticleStateX_PAP.THROWING;
        // billboardIndex becomes 10 or 11, because the integer upper bound is excluded.
        particle.billboard.billboardIndex = UnityEngine.Random.Range(10, 12);

        emmitCounter++;

        particle.timeOffset = timeOffset;
        particle.billboard.pos = spawnTransform.position;
        
        // GetAttractorPos must run before GetAttractorNormal, which returns the normal of the
        // attractor just taken.
        particle.targetPos = GetAttractorPos();
        particle.targetOrgPos = particle.targetPos;
        particle.targetNormal = GetAttractorNormal();
        // The arc is computed from the Emitter object's position, while the particle starts at
        // this object's position.
        particle.vSpeed = EmmitOnParable(particle.targetPos);
        
        particle.lifeTime = pausableTime + UnityEngine.Random.Range(minLifeTime, maxLifeTime);
        particle.takenByHomingMissile = false;
        
        numParticles++;
        return true;
    }
    
    /// <summary>
    /// Swaps the particle with the last live one and shrinks the count, so another particle's index
    /// can change; an index from FindTargetParticle may then refer to a different particle.
    /// </summary>
    public void KillParticle(int idx)
    {
        if(numParticles > 1)
        {
            tmpParticle             = particles[idx];
            particles[idx]          = particles[numParticles-1];
            particles[numParticles-1] = tmpParticle;
            
            particles[numParticles-1].state = ParticleStateX_PAP.INACTIVE;
        }
        
        if(numParticles > 0)        
            numParticles--;
    }

    Vector3 v, vn;
    float angle, s, h, v0;
    Vector3 newPos;
    
    /// <summary>
    /// Hands out attractors round robin, wrapping to 0 at the end, and stores the matching normal
    /// in vn for GetAttractorNormal.
    /// </summary>
    public Vector3 GetAttractorPos()
    {
        if(attractorSpawnCounter >= attractors.Length)
        {
            attractorSpawnCounter = 0;
        }
        v = attractors[attractorSpawnCounter];
        vn = attractorsNormal[attractorSpawnCounter];
        attractorSpawnCounter++;
        return v;
    }
    
    public Vector3 GetAttractorNormal()
    {
        return vn;
    }
    
    
    
    /// <summary>
    /// Returns the launch velocity that carries a particle from the Emitter to targetPos under
    /// Gravity, at a random elevation between SpawnMinAngle and SpawnMaxAngle degrees.
    /// </summary>
    public Vector3 EmmitOnParable(Vector3 targetPos)
    {
        v = targetPos - Emitter.transform.position;
        
        angle = UnityEngine.Random.Range(SpawnMinAngle, SpawnMaxAngle) * Mathf.PI / 180;
        s = Mathf.Sqrt( v.x*v.x + v.z*v.z );
        h = v.y;
        
        // Ballistic launch speed for horizontal distance s and height difference h: v0 = s/cos(a)
        // * sqrt(g / (2(s tan a - h))). For example, s = 1, h = 0, a = 45 degrees and g = 0.0981
        // give v0 ≈ 1.414 * 0.2215 ≈ 0.313. For the root to be real, h must stay below s tan a.
        v0 = s / Mathf.Cos(angle) * Mathf.Sqrt( (Gravity/(2*(s*Mathf.Tan(angle) - h))) );
        
        // Setting the vertical part to s tan(a) turns v into a direction at elevation a toward the
        // target's horizontal position; scaling it to length v0 gives the velocity.
        v.y = s * Mathf.Tan(angle);

        v *= (v0 / v.magnitude);
        
        return v;
    }
    
    /// <summary>
    /// Chooses a new point between minWobbleRange and maxWobbleRange from the landing point, in the
    /// plane at right angles to the surface normal, and heads there at WobblingSpeed.
    /// </summary>
    public void SetNewWobbleOffset(int idx)
    {
        v = GetRandomOrthogonalDirection(particles[idx].targetNormal);
        
        particles[idx].targetPos = particles[idx].targetOrgPos + v * UnityEngine.Random.Range(minWobbleRange, maxWobbleRange);
        
        newDir = particles[idx].targetPos - particles[idx].billboard.pos;
        newDir = newDir / newDir.magnitude;
        particles[idx].direction = newDir;
        particles[idx].speed = WobblingSpeed;
    }
    
    
    /// <summary>
    /// Builds a random unit vector at right angles to n. Two components are random in -1 to 1, and
    /// the component on n's largest axis is solved from dot(n, v) = 0, which avoids dividing by a
    /// small component. For example, n = (0, 1, 0) picks x and z at random and sets y to 0.
    /// </summary>
    public Vector3 GetRandomOrthogonalDirection(Vector3 n)
    {
        if(Mathf.Abs(n.x) > Mathf.Abs(n.y))       // |n.x| ist am größten, wähle y- und z- Komponenten zufällig
        {
            if(Mathf.Abs(n.x) > Mathf.Abs(n.z))
            {
                newPos.y = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.z = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.x = -(n.y*newPos.y + n.z*newPos.z) / n.x;
            }
            else
            {
                newPos.x = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.y = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.z = -(n.x*newPos.x + n.y*newPos.y) / n.z;
            }
        }
        else
        {
            if(Mathf.Abs(n.y) > Mathf.Abs(n.z))
            {
                newPos.x = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.z = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.y = -(n.x*newPos.x + n.z*newPos.z) / n.y;
            }
            else
            {
                newPos.x = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.y = UnityEngine.Random.Range(-1.0f, 1.0f);
                newPos.z = -(n.x*newPos.x + n.y*newPos.y) / n.z;
            }
        }

        return newPos / newPos.magnitude;
    }

    RaycastHit hit = new RaycastHit();
    Ray ray;
    
    /// <summary>
    /// Casts against collisionLayerNr only and returns the hit point, or an infinite vector on a
    /// miss; the hit is kept in a field for GetCollisionNormal.
    /// </summary>
    public Vector3 GetCollisionTargetPos(Vector3 pos, Vector3 dir)
    {
        if(!collisionInverted)
        {
            ray.origin      = pos;
            ray.direction   = dir;
            if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << collisionLayerNr))
            {
                return hit.point;
            }
        }
        else
        {
            // Inverted mode starts collisionInvertedRange units along dir and casts back, so the
            // surface is reached from the far side.
            ray.origin      = pos + (dir * collisionInvertedRange);
            ray.direction   = -dir;
            if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << collisionLayerNr))
            {
                return hit.point;
            }
        }
        return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
    }
    
    /// <summary>
    /// Normal of the last ray hit, flipped in inverted mode; it matches a position only when read
    /// right after GetCollisionTargetPos.
    /// </summary>
    public Vector3 GetCollisionNormal()
    {
        if(collisionInverted)
            return -hit.normal;
        else
            return hit.normal;
    }
    
    public int GetNumParticles()
    {
        return numParticles;
    }
    
    /// <summary>
    /// Picks a particle for a homing missile and marks it taken. The first choice is an untaken
    /// wobbling particle, then any untaken one, then a random live one even if already taken. It
    /// returns -1 only when no particle is live.
    /// </summary>
    public int FindTargetParticle()
    {   
        for(i = numParticles-1; i >= 0; i--) {
            if(particles[i].state == ParticleStateX_PAP.WOBBLING && !particles[i].takenByHomingMissile) {
                particles[i].takenByHomingMissile = true;
                return i;
            }
        }
        
        for(i = numParticles-1; i >= 0; i--) {
            if(!particles[i].takenByHomingMissile) {
                particles[i].takenByHomingMissile = true;
                return i;
            }
        }
        
        if(numParticles > 0) {
            i = UnityEngine.Random.Range(0, numParticles);
            particles[i].takenByHomingMissile = true;
            return i;
        }

        return -1;
    }
    
    /// <summary>
    /// An out-of-range index gives an infinite vector instead of throwing.
    /// </summary>
    public Vector3 GetPosOfParticle(int idx)
    {
        if(idx < 0 || idx >= numParticles)
          return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        
        return particles[idx].billboard.pos;
    }
    
    public Vector3 GetParticleTargetNormal(int idx)
    {
        if(idx < 0 || idx >= numParticles)
          return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        
        return particles[idx].targetNormal;
    }
    
    public void SetNumSimultanousPacmans(int num) {
        numSimultanousSpawns = num;
    }

    public void SetDoSpawn(bool _doSpawn) {
        doSpawn = _doSpawn;
    }

    /// <summary>
    /// Gives every live particle a new lifetime measured from now, with lifeTimeMinMax.x as the
    /// minimum and lifeTimeMinMax.y as the maximum.
    /// </summary>
    public void SetCurrentLifeTimeRange(Vector2 lifeTimeMinMax) {
		for(int idx = numParticles-1; idx >= 0; idx--) {
			particles[idx].lifeTime = pausableTime + UnityEngine.Random.Range(lifeTimeMinMax.x, lifeTimeMinMax.y);
		}
    }
    
    /// <summary>
    /// Empties the live range in one step; the slots are overwritten on later spawns. Surface
    /// control is switched off, so nothing is respawned onto the surface.
    /// </summary>
    public void KillAll() {
        numParticles = 0;
        PacmansOnSurfaceControl = false;
    }
    
    /// <summary>
    /// Moves the collision layer from the old object to the new one; only rays cast after this see
    /// it, and existing attractor points keep their positions.
    /// </summary>
    public void SetCollisionObject(GameObject newCollisionObject)
    {
        if(collisionObject)
        {
            collisionObject.layer = 0;
        }
        
        collisionObject = newCollisionObject;
        
        if(collisionObject)
        {
            collisionObject.layer = collisionLayerNr;
        }
    }
    public void setPause(bool pause) {
        doPause = pause;
    }
    
    public void EnablePacmansOnSurfaceControl(bool enable) {
        PacmansOnSurfaceControl = enable;
    }
    public void SetOnSurfaceControlAmount(int amount) {
        PacmansOnSurfaceSollAmount = amount;
    }
    
    
}
