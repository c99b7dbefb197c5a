/*
 * Drives the tutorial scene. UpdateScene sets which objects, materials, markers and camera zoom
 * limits are active for a (scene, detail) pair, and Update animates them each frame from the
 * tutorial slider. The slider value and an animation clock are copied into static fields, so the
 * vitamin particles and VitamineBuilder can read them without a reference. The static instance set
 * in Awake lets other code reach this object. UpdateScene first resets the shared objects, markers
 * and zoom to a base state, so each view is built from the same starting point.
 */
using UnityEngine;

public class TutorialSceneAnimation : MonoBehaviour
{
    public LogoEffect logoEffect;
    public GameObject coreSphere;
    public GameObject figureHead;
    public GameObject figureBody;
    public GameObject figureHeart;
    public Material figureOpaque;
    public Material figureTransparent;
    public GameObject trails;
    public GameObject transparentX;
    public GameObject molecule;
    public GameObject moleculeParticles;
    public Material coreSphereNormal1;
    public Material coreSphereNormal2;
    public Material coreSphereDetail2;
    public Material coreSphereMoreDetail2;
    public Material xDetail1;
    public Material xDetail2;
    public Material xMoreDetail2;
    public GameObject particleSystemFlakes;
    public GameObject particleSystemMolecules;
    public Material flakes;
    public Material moleculs;
    public Marker marker_logo;
    public Marker marker_body;
    public Marker marker_heart;
    public Marker marker_molecules;
    public VertexControlledMarker marker_carbon;
    public VertexControlledMarker marker_hydrogen;
    public VertexControlledMarker marker_oxygen;
    /// <summary>
    /// Copied from the tutorial slider in every Update; VitamineBuilder reads it.
    /// </summary>
    public static float sliderValue;
    /// <summary>
    /// Accumulated seconds of unpaused play, never reset here; the vitamin particles use it as
    /// their animation clock.
    /// </summary>
    static public float time;
    /// <summary>
    /// Stays -1 until UpdateScene is first called, so Update animates nothing before then.
    /// </summary>
    private int scene = -1;
    private int detail = -1;

    static public TutorialSceneAnimation instance = null;
    /// <summary>
    /// Registers the singleton; a later instance replaces an earlier one.
    /// </summary>
    public void Awake()
    {
        instance = this;
        GlobalLightSettings.SetShadowEnabled(false);
    }

    /// <summary>
    /// Shows the heart only when the figure uses the transparent material.
    /// </summary>
    public void SetHeartView(bool visible) {
        this.figureBody.renderer.material = visible?this.figureTransparent:this.figureOpaque;
        this.figureHead.renderer.material = visible?this.figureTransparent:this.figureOpaque;
        this.figureHeart.SetActive(visible);
    }

    /// <summary>
    /// Sets the base state: slider to 0.2, camera reset, all markers hidden, the figure, molecule
    /// and extras off, flakes on, and zoom limited to 9..20 at 18. The switch below then turns on
    /// what the chosen view needs and sets Tutorial.markerToClick. A detail outside 0..2 keeps only
    /// the base state, plus the opaque figure when scene is not 1.
    /// </summary>
    public void UpdateScene(int scene, int detail) {
        this.scene = scene;
        this.detail = detail;
        Tutorial.instance.slider.sliderValue = 0.2f;
        CameraControl.instance.Reset();
        Navigator.instance.RefreshText();
        LogoEffect.instance.gameObject.SetActive(false);
        coreSphere.SetActive(false);
        coreSphere.transform.position = Vector3.zero;
        moleculeParticles.SetActive(false);
        molecule.SetActive(false);
        particleSystemFlakes.SetActive(true);
        particleSystemMolecules.SetActive(false);
        transparentX.SetActive(false);
        trails.SetActive(false);
        CameraControl.instance.zoomLimitMin = 9;
        CameraControl.instance.zoomLimitMax = 20;
        CameraControl.instance.zoom = 18;
        marker_logo.hide = true;
        marker_body.hide = true;
        marker_heart.hide = true;
        marker_molecules.hide = true;
        marker_hydrogen.hide = true;
        marker_oxygen.hide = true;
        marker_carbon.hide = true;
        this.figureHead.SetActive(false);
        this.figureBody.SetActive(false);
        this.figureHeart.SetActive(false);
        // Clears the z spin that Update adds in scene 0, detail 2.
        this.transparentX.transform.eulerAngles = Vector3.one;
        // Scene 1 is the molecule view; every other scene value takes the figure branch.
        if (scene == 1) {
            switch (detail) {
                case 0:
                    marker_logo.hide = false;
                    moleculeParticles.SetActive(true);
                    Tutorial.markerToClick = marker_molecules;
                    LogoEffect.instance.gameObject.SetActive(true);
                    LogoEffect.instance.SetEffect(0);
                    marker_molecules.hide = false;
                    break;
                case 1:
                    transparentX.SetActive(true);
                    Tutorial.markerToClick = marker_molecules;
                    transparentX.renderer.material = xDetail1;
                    CameraControl.instance.zoomLimitMin = 0.1f;
                    CameraControl.instance.zoomLimitMax = 0.6f;
                    CameraControl.instance.zoom = 0.6f;
                    moleculeParticles.SetActive(true);
                    marker_molecules.hide = false;
                    break;
                case 2:
                    // Activating the molecule before reading its atoms matters: if the molecule
                    // started inactive, its VitamineBuilder.Awake, which fills atoms, first runs
                    // on activation.
                    molecule.SetActive(true);
                    marker_hydrogen.hide = false;
                    marker_oxygen.hide = false;
                    marker_carbon.hide = false;
                    // Indices 16, 7 and 1 fall in VitamineBuilder's atomTypes blocks of type 2, 1
                    // and 0, matching the oxygen, hydrogen and carbon markers.
                    marker_oxygen.meshGameObject = molecule.GetComponent<VitamineBuilder>().atoms[16]; //16
                    marker_oxygen.vertexNumber = 381; //381
                    marker_oxygen.distance = new Vector3(0, 0.01f, 0);
                    marker_hydrogen.meshGameObject = molecule.GetComponent<VitamineBuilder>().atoms[7]; //7
                    marker_hydrogen.vertexNumber = 381; //381
                    marker_hydrogen.distance = new Vector3(0, 0.01f, 0);
                    marker_carbon.meshGameObject = molecule.GetComponent<VitamineBuilder>().atoms[1]; //1
                    marker_carbon.vertexNumber = 381; //381
                    marker_carbon.distance = new Vector3(0, 0.01f, 0);
                    CameraControl.instance.zoomLimitMin = 0.6f;
                    CameraControl.instance.zoomLimitMax = 1.5f;
                    CameraControl.instance.zoom = 1;
                    Tutorial.markerToClick = marker_oxygen;
                    // Molecule particles replace the flakes only in this view; the base state
                    // turns the flakes back on.
                    particleSystemMolecules.SetActive(true);
                    particleSystemFlakes.SetActive(false);
                    break;
            }
        } else {
            // Non-molecule views show the figure, starting opaque; detail 2 switches it to
            // transparent and shows the heart, as SetHeartView(true) does.
            this.figureHead.SetActive(true);
            this.figureBody.SetActive(true);
            this.figureBody.renderer.material = this.figureOpaque;
            this.figureHead.renderer.material = this.figureOpaque;
            switch (detail) {
            case 0:
                marker_logo.hide = false;
                marker_body.hide = false;
                coreSphere.SetActive(true);
                Tutorial.markerToClick = marker_body;
                LogoEffect.instance.gameObject.SetActive(true);
                LogoEffect.instance.SetEffect(1);
                coreSphere.renderer.material = coreSphereNormal2;
                break;
            case 1:
                coreSphere.SetActive(true);
                coreSphere.renderer.material = coreSphereNormal2;
                transparentX.SetActive(true);
                transparentX.renderer.material = xDetail2;
                trails.SetActive(true);
                marker_body.hide = false;
                Tutorial.markerToClick = marker_body;
                CameraControl.instance.zoomLimitMin = 3.5f;
                CameraControl.instance.zoomLimitMax = 8;
                CameraControl.instance.zoom = 6;
                break;
            case 2:
                coreSphere.SetActive(true);
                coreSphere.renderer.material = coreSphereMoreDetail2;
                transparentX.SetActive(true);
                transparentX.renderer.material = xMoreDetail2;
                marker_body.hide = false;
                marker_heart.hide = false;
                Tutorial.markerToClick = marker_heart;
                CameraControl.instance.zoomLimitMin = 0.15f;
                CameraControl.instance.zoomLimitMax = 1.2f;
                CameraControl.instance.zoom = 1.25f;
                this.figureBody.renderer.material = this.figureTransparent;
                this.figureHead.renderer.material = this.figureTransparent;
                this.figureHeart.SetActive(true);
                break;
            }
        }
    }

    public void Update() {
        sliderValue = Tutorial.instance.slider.sliderValue;
        // Both particle systems stop while paused; otherwise molecule particles run at 0.1x to 4x
        // as the slider goes from 0 to 1.
        particleSystemMolecules.particleSystem.playbackSpeed = GlobalControl.isPaused?0:Mathf.Lerp(0.1f,4,sliderValue);
        particleSystemFlakes.particleSystem.playbackSpeed = GlobalControl.isPaused?0:1;
        // Darkens the material as the slider rises: slider 0 gives RGB (80, 70, 80)/255, 0.5 gives
        // (40, 35, 40)/255, and 1 gives black.
        coreSphereDetail2.color = new Color((80*(1-sliderValue))/255, (70*(1-sliderValue))/255, (80*(1-sliderValue))/255);
        if (!GlobalControl.isPaused) {
            time += Time.deltaTime;
            if (scene == 0) {
                switch (detail) {
                    case 1:
                        // Jitter: each axis gets a fresh random offset in [-0.02, 0.02]·slider
                        // every frame, replacing the previous one rather than adding to it;
                        // UpdateScene puts the sphere back at the origin.
                        coreSphere.transform.position = (new Vector3(Random.value, Random.value, Random.value)*2 - Vector3.one)*0.02f*sliderValue;
                        break;
                    case 2:
                        // Spins the X about z at 100·slider degrees per second, accumulating
                        // across frames.
                        transparentX.transform.eulerAngles+=new Vector3(0,0,Time.deltaTime*100*sliderValue);
                    break;
                }
            }
        }
    }
}
