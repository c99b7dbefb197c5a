/*
 * Animates 1000 legacy particles on three ring-shaped orbits whose size pulses over time. The
 * emitter's Update advances a shared blend clock, picks a new easing curve every two seconds, and
 * then calls Update on each TutorialVitaminParticle. Each particle places itself from those static
 * curve fields, TutorialSceneAnimation.time and the tutorial slider. The finished array replaces
 * the emitter's particles each frame. The curve state is static, so every emitter of this type
 * shares it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A particle on a torus: radial is its fixed angle around the ring, radialInner its angle around
/// the tube, and type chooses which of three planes holds the ring.
/// </summary>
public class TutorialVitaminParticle {
    public Particle particle;
    public float radiusSize;
    public float radiusWidth;
    public float speed;
    public float radial = 0;
    private float radialInner;
    private float pi2 = Mathf.PI*2;
    private int type = 0;
    public TutorialVitaminParticle(float radiusSize, float radiusWidth, float speed) {
        this.radiusSize = radiusSize;
        this.radiusWidth = radiusWidth;
        this.speed = speed;
        // Random phases in 0..2π spread the particles around both the ring and the tube.
        radial = Random.value*pi2;
        radialInner = Random.value*pi2;
        Init(Vector3.zero, Random.value*360, 1, 0, 0);
    }
    //To add all other particle members, add parameters here
    public void Init(Vector3 position, float rotation, float size, float age, int extraVarsCount) { 
        particle = new Particle(); 
        particle.position = position; 
        particle.rotation = rotation;
        particle.size = size;
        particle.startEnergy = 1;
        particle.energy = 1;
        particle.velocity = Vector3.zero;
        particle.angularVelocity = 0;
        particle.color = Layout.defaultColor;
        // Random.Range with int arguments excludes 3, so type is 0, 1 or 2, one for each switch
        // case in Update.
        type = Random.Range(0,3);
    }
    public Particle Update() {
        // Pulse phase in [0,1). The clock runs at half speed, and each particle is offset by its
        // ring angle, by up to five cycles around the ring at slider 1.
        float animacionLerp = (TutorialSceneAnimation.time*0.5f + (radial/pi2)*(Tutorial.instance.slider.sliderValue*5))%1.0f;
        // Blends the old and new curves at this phase by calcLerp and maps the result to 0.5 +
        // 0.3·blend. The result scales the ring radius, the tube radius and the particle size.
        float move = Mathf.Lerp(TransitionCS.Calc(TutorialVitamineParticleEmitter.calcFromType, TutorialVitamineParticleEmitter.calcFromEase, animacionLerp, 2), TransitionCS.Calc(TutorialVitamineParticleEmitter.calcToType, TutorialVitamineParticleEmitter.calcToEase, animacionLerp, 2), TutorialVitamineParticleEmitter.calcLerp)*0.3f + 0.5f;
        float radiusSize = this.radiusSize*move;
        this.particle.size = 0.03f*move;
        if (!GlobalControl.isPaused) {
            // The tube angle turns faster when move is small; at move 0.5 the rate is speed
            // radians per second.
            this.radialInner += Time.deltaTime*speed*(1.5f-move);
        }
        // Type 0 puts the ring in the XY plane with the tube along Z, type 1 in YZ with the tube
        // along X, and type 2 in XZ with the tube along Y.
        switch (type) {
            case 0: 
                this.particle.position = new Vector3(Mathf.Sin(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move), Mathf.Cos(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move), Mathf.Cos(radialInner)*radiusWidth*move);
                break;
            case 1:
                this.particle.position = new Vector3(Mathf.Cos(radialInner)*radiusWidth*move, Mathf.Sin(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move), Mathf.Cos(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move));
                break;
            case 2:
                this.particle.position = new Vector3(Mathf.Cos(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move), Mathf.Cos(radialInner)*radiusWidth*move, Mathf.Sin(this.radial)*(radiusSize+Mathf.Sin(radialInner)*radiusWidth*move));
                break;
        }
        // Energy is set back to 1 every frame, matching the emitter's fixed 1..1 energy range.
        this.particle.startEnergy = 1;
        this.particle.energy = 1;
        return this.particle;
    }
}

public class TutorialVitamineParticleEmitter : MonoBehaviour {
    //EMITTER
    public static int calcFromType = 1;
    public static int calcFromEase;
    public static int calcToType = 1;
    public static int calcToEase;
    public static float lerp = 0;
    public static float calcLerp = 0;
    /// <summary>
    /// Mirror the latest pick; particles read only the static calc fields.
    /// </summary>
    public int ease = 0;
    public int type = 1;

    private List<TutorialVitaminParticle> tutorialVitaminParticles = new List<TutorialVitaminParticle>();
    private int count = 1000;
    //CURVES
    private int[] types = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 10,
        2, 3, 4, 5, 6, 7, 8, 10,
        2, 3, 6,
        2, 3, 6
    };
    private int[] eases = new int[] {0, 0, 0, 0, 0, 0, 0, 0, 0,
        2, 2, 2, 2, 2, 2, 2, 2,
        1, 1, 1,
        3, 3, 3
    };

    public void Awake () {
        // The emitter emits nothing itself; this script supplies every particle.
        particleEmitter.emit = false;
        particleEmitter.minEnergy = 1;
        particleEmitter.maxEnergy = 1;
        for (int i = 0; i < this.count; i++)
        {
            this.tutorialVitaminParticles.Add(new TutorialVitaminParticle(0.3f, 0.1f, Mathf.Lerp(1,2,Random.value)));
        }
    }
    
    void Update () {
        if (!GlobalControl.isPaused) {
            // Advances 0.5 per second, so the curve changes after every two seconds of unpaused
            // time.
            lerp += Time.deltaTime*0.5f;
        }
        if (lerp >= 1) {
            // Subtracting 1 keeps the overshoot; the finished target curve becomes the source
            // before a new target is drawn.
            lerp--;
            calcFromType = calcToType;
            calcFromEase = calcToEase;
            int random = Random.Range(0,this.types.Length);
            type = this.types[random];
            ease = this.eases[random];
            calcToType = this.types[random];
            calcToEase = this.eases[random];
        }
        // Eased blend factor shared by all particles this frame; it must be set before the loop
        // below reads it.
        calcLerp = TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, lerp);
        Particle[] particles = new Particle[count];
        for (int i = 0; i < count; i++)
        {
            particles[i] = tutorialVitaminParticles[i].Update();
        }
        particleEmitter.particles = particles;
	}
}
