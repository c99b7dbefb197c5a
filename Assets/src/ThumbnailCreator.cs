using UnityEngine;
using System.Collections;

/// <summary>
/// Renders the main camera into a 256 by 256 off-screen texture at the end of a frame and crops it
/// to the pixels whose alpha exceeds 0.1. The result is stored as the thumbnail of the current
/// scene cell, then the camera is restored and the component removes itself. Width and height are
/// static, so changing them affects every later capture.
/// </summary>
public class ThumbnailCreator : MonoBehaviour {

	public static int width = 256;
	public static int height = 256;
	
	public void Awake () {
		StartCoroutine(TakeScreenShot());
	}
	
	private IEnumerator TakeScreenShot(){
		// Waiting for the end of the frame lets the regular rendering finish before the camera is
		// taken over.
		yield return new WaitForEndOfFrame();
		
		CameraControl cameraControl = CameraControl.instance;
		// Camera values are stored and drag is zeroed so the capture does not include motion. The
		// stored values are restored after the capture.
		CameraEvent storedCamValues = cameraControl.GetActualValuesAsEvent();
		cameraControl.drag = Vector2.zero;
		cameraControl.CalculateCameraRotation();
        Camera cam = cameraControl.camera;

        Rect oldRect = cam.rect;

        CameraClearFlags origClearFlags = cam.clearFlags;
        RenderTexture rt = new RenderTexture(width, height, 24);
        rt.format = RenderTextureFormat.ARGB32;
        cam.targetTexture = rt;
        
        //First we render without the skybox
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.Render();

        //Then clearing only the depth
        cam.clearFlags = CameraClearFlags.Depth;
        cam.Render();
        
        
        RenderTexture.active = rt;

        var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);

        //Write the pixels to the texture and apply
        tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		tex.Apply ();

		// The bounds start inverted, with the minimum at the texture size and the maximum at 0, so
		// the first opaque pixel sets both.
		Vector2 alphaMinBorder = new Vector2(width, height);
		Vector2 alphaMaxBorder = new Vector2(0, 0);

		Color[] pixels = tex.GetPixels();
		for(int i = 0; i < height; i++){
			for(int j = 0; j < width; j++){
				// GetPixels returns rows starting at the bottom, so i is the row from the bottom
				// and j the column.
				if(pixels[i*width+j].a > 0.1f){
					if(alphaMinBorder.x > j){
						alphaMinBorder.x = j;
					}
					if(alphaMinBorder.y > i){
						alphaMinBorder.y = i;
					}
					
					if(alphaMaxBorder.x < j){
						alphaMaxBorder.x = j;
					}
					if(alphaMaxBorder.y < i){
						alphaMaxBorder.y = i;
					}
				}
			}
		}
		Texture2D tex2;
		// If no pixel passed the alpha test, the maximum stays below the minimum and a 1 by 1
		// texture takes pixel 0.
		if(alphaMaxBorder.x - alphaMinBorder.x < 0 || alphaMaxBorder.y - alphaMinBorder.y < 0){
			tex2 = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			alphaMinBorder = Vector2.zero;
		}else{
			// The bounds are inclusive. For example, opaque pixels spanning columns 10 to 49 and
			// rows 20 to 59 give a 40 by 40 texture.
			tex2 = new Texture2D((int)(alphaMaxBorder.x - alphaMinBorder.x) + 1, (int)(alphaMaxBorder.y - alphaMinBorder.y) + 1, TextureFormat.ARGB32, false);
		}
		Color[] pixels2 = tex2.GetPixels();
		for(int i = 0; i < tex2.height; i++){
			for(int j = 0; j < tex2.width; j++){
				// The cropped texture's row i and column j are read from the source at row i plus
				// minimum y and column j plus minimum x.
				pixels2[i*tex2.width+j] = pixels[(int)((i+alphaMinBorder.y)*width+j+alphaMinBorder.x)];
			}
		}
		tex2.SetPixels(pixels2);
		tex2.Apply();
		
		// The thumbnail is stored only when SceneManager reports a valid scene position. The array
		// is indexed by y, then x.
		if(SceneManager.CheckScenePosition()){
		 	DioramaInfo.sceneStructure[SceneManager.GetActualScenePositionY(), SceneManager.GetActualScenePositionX()].thumbnail = tex2;
		}
		
        // The camera, active render texture and camera values are put back as they were, and the
        // temporary textures are destroyed before the component removes itself.
        cam.clearFlags = origClearFlags;
        cam.targetTexture = null;
        cam.rect = oldRect;
        RenderTexture.active = null;
        Destroy(rt);
        Destroy(tex);
        cameraControl.SetActualValuesByEvent(storedCamValues);
		cameraControl.CalculateCameraRotation();
		
        Destroy(this);
	}
}
