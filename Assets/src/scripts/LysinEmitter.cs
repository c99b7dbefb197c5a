/*
 * Keeps a fixed pool of particles made in Start; the living ones fill the front of the array and
 * the dead are swapped behind them. Each Update advances a clock that stops while paused. It
 * spawns a batch when the spawn timer runs out, then adds every living billboard between
 * StartBillboardsFast and EndBillboardsFast, moves it, and retires it once its lifetime is over.
 */
using UnityEngine;

//Emits lysine particles from the emitter's position (it moves with its GameObject) in all directions;
//they are drawn through the ParticleBillboards of billboardObject, like the NaehrstoffeEmitter's.
public class LysinEmitter : MonoBehaviour
{
	public GameObject billboardObject;

	public bool doPause = false;

	private bool doSpawn = false;
	/// <summary>
	/// Particles per spawn tick; SetNumSimultanousSpawnsLysin changes it.
	/// </summary>
	private int numSimultanousSpawns = 4;

	/// <summary>
	/// Pool capacity: spawns past it are dropped.
	/// </summary>
	private const int maxNumParticles = 500;
	private const float minSpawnDelay = 0.1f;
	private const float maxSpawnDelay = 0.2f;
	private const float minParticleSpeed = 0.2f;
	private const float maxParticleSpeed = 0.5f;
	private const float minLifeTime = 2.0f;
	private const float maxLifeTime = 3.0f;
	private const float billboardSize = 0.05f;

	//one quad of the particle atlas
	private Vector2[] uVTemplate = new Vector2[] {
		new Vector2(0.0f, 0.125f), new Vector2(0.125f, 0.125f), new Vector2(0.125f, 0.0f), new Vector2(0.0f, 0.0f)
	};

	private class Particle_L
	{
		public Billboard billboard;
		public Vector3 velocity;
		public float lifeTime;
	}

	private Particle_L[] particles;
	private int numParticles = 0;
	private ParticleBillboards particleBillboards;
	/// <summary>
	/// Advances only when not paused; lifeTime and nextSpawnTime are points on this clock.
	/// </summary>
	private float pausableTime = 0.0f;
	private float nextSpawnTime = 0.0f;

	void Start()
	{
		particles = new Particle_L[maxNumParticles];
		for (int i = maxNumParticles - 1; i >= 0; i--)
		{
			Billboard b = new Billboard();
			// A random rotation is set once per pooled billboard and kept each time the billboard
			// is recycled.
			b.angle = Random.Range(0, 2047);
			b.angleIdx = Random.Range(0, 15);
			b.billboardIndex = 0;
			b.width = billboardSize;
			b.height = billboardSize;
			b.rotCenterX = billboardSize * 0.5f;
			b.rotCenterY = billboardSize * 0.5f;
			particles[i] = new Particle_L();
			particles[i].billboard = b;
		}

		if (billboardObject)
		{
			particleBillboards = billboardObject.GetComponent<ParticleBillboards>();
		}
		// Without a ParticleBillboards the component disables itself, so Update never runs with a
		// null particleBillboards.
		if (!particleBillboards)
		{
			Debug.LogError("ParticleBillboards not found! GameObject = " + gameObject);
			enabled = false;
		}
	}

	void Update()
	{
		// A zero delta freezes the positions, the spawn timer and the lifetimes, while the
		// particles are still drawn.
		float timeDeltaTime = (doPause || GlobalControl.isPaused) ? 0.0f : Time.deltaTime;
		pausableTime += timeDeltaTime;

		// The timer keeps rescheduling while doSpawn is false, so once spawning is switched on the
		// first batch comes within 0.1 to 0.2 seconds.
		if (pausableTime >= nextSpawnTime)
		{
			if (doSpawn)
			{
				for (int i = numSimultanousSpawns - 1; i >= 0; i--)
				{
					SpawnOneParticle();
				}
			}
			nextSpawnTime = pausableTime + Random.Range(minSpawnDelay, maxSpawnDelay);
		}

		particleBillboards.StartBillboardsFast(billboardSize, billboardSize, billboardSize * 0.5f, billboardSize * 0.5f);
		// Going backwards, the living particle swapped into slot i has already been visited, so
		// each particle is handled once per frame.
		for (int i = numParticles - 1; i >= 0; i--)
		{
			Particle_L particle = particles[i];
			particleBillboards.AddBillboardFast(particle.billboard, uVTemplate);
			particle.billboard.pos += particle.velocity * timeDeltaTime;

			if (pausableTime >= particle.lifeTime)
			{
				//recycle: swap the dead particle behind the living ones
				particles[i] = particles[numParticles - 1];
				particles[numParticles - 1] = particle;
				numParticles--;
			}
		}
		particleBillboards.EndBillboardsFast();
	}

	private void SpawnOneParticle()
	{
		if (numParticles >= maxNumParticles) return;

		Vector3 direction = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		// A near-zero direction would divide by a zero magnitude below.
		if (direction.sqrMagnitude < 0.0001f) direction = Vector3.up;

		Particle_L particle = particles[numParticles];
		particle.billboard.pos = transform.position;
		// Normalised, then scaled to 0.2 to 0.5 units per second.
		particle.velocity = direction * (Random.Range(minParticleSpeed, maxParticleSpeed) / direction.magnitude);
		particle.lifeTime = pausableTime + Random.Range(minLifeTime, maxLifeTime);
		numParticles++;
	}

	public void SetNumSimultanousSpawnsLysin(int num)
	{
		numSimultanousSpawns = num;
	}

	public void SetDoSpawnLysin(bool _doSpawn)
	{
		doSpawn = _doSpawn;
	}

	public void LysinSetPause(bool pause)
	{
		doPause = pause;
	}
}
