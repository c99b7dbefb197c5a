/*
 * Manages the screen-sized render textures of a drawing surface: a line layer that is the target
 * of the CameraHPDrawing camera, a temporary layer, and a ring of ten flood-fill layers. A second
 * ring of ten textures holds line-layer snapshots. Each fill writes a new ring slot, and each line
 * draw snapshots the line layer first. A shared step log records which kind every step was, so
 * undo and redo move the right ring position. Update raycasts the mouse onto the scene and
 * publishes the hit's world and texture coordinates. It also refreshes the current, previous and
 * next slot references from the ring positions.
 */
using UnityEngine;

public class CamScript : MonoBehaviour {

	public static Vector3 worldCoords;
	public static Vector2 textureCoords;
	public static float planeSizeX;
	public static float planeSizeZ;
	public static int backgroundTextureSize;
	public static Rect backgroundTextureRect;
	public Texture2D backgroundTexture = null;
	public static int drawingTextureSizeWidth;
	public static int drawingTextureSizeHeight;
	public static Rect drawingTextureRect;
	private RenderTexture renderTexture;
	private RenderTexture[] renderTextures;
	public static RenderTexture actualRenderTexture;
	private static RenderTexture actualRenderTextureSaveSlot;
	private static RenderTexture lastRenderTextureSaveSlot;
	private static RenderTexture nextRenderTextureSaveSlot;
	private static RenderTexture tempRenderTexture;
	private Ray ray;
	private RaycastHit hit;

	public RenderTexture[] floodFillTexture;
	public static RenderTexture actualFloodFillTexture;
	public static RenderTexture nextFloodFillTexture;
	
	/// <summary>
	/// Ring length of both undo rings and the step log. Index arithmetic wraps through Next and
	/// Before.
	/// </summary>
	private static int undoBufferSize = 10;
	/// <summary>
	/// Number of steps that can still be undone. It is capped at size - 1 so the oldest saved slot
	/// is not overwritten while reachable.
	/// </summary>
	private static int undoBufferFillRate = 0;
	/// <summary>
	/// Number of undone steps that can be redone. Any new fill or line draw resets it to 0.
	/// </summary>
	private static int undoSteps = 0;
	private static int undoBufferPos = 0;
	private static int undoBufferFloodFillPos = 0;
	private static int undoBufferRenderPos = 0;
	/// <summary>
	/// Per-step log: true marks a flood fill and false marks a line draw, indexed by undoBufferPos.
	/// </summary>
	private static bool[] isUndoFloodFill = new bool[undoBufferSize];
	private static int textureInitCount = 0;

	void Awake ()
	{	
		ResetUndoRedoFunctionality ();
		textureInitCount = 0;

		backgroundTextureSize = Screen.width;
		backgroundTextureRect = new Rect (0, 0, backgroundTextureSize, backgroundTextureSize);

		drawingTextureSizeWidth = Screen.width;
		drawingTextureSizeHeight = Screen.height;

		drawingTextureRect = new Rect (Screen.width - drawingTextureSizeWidth, 0, drawingTextureSizeWidth, drawingTextureSizeHeight);

		// Casts from the camera position through the top-right screen pixel. The plane sizes are
		// twice the hit's x and z.
		ray = camera.ScreenPointToRay (new Vector3 (Screen.width-1, Screen.height-1, 0));
		Physics.Raycast (transform.position, ray.direction, out hit);
		if (hit.collider != null)
		{
			planeSizeX = hit.point.x*2f;
			planeSizeZ = hit.point.z*2f;


		}

		floodFillTexture = new RenderTexture[undoBufferSize];
		for (int i=0; i<undoBufferSize; i++) 
		{
			floodFillTexture [i] = new RenderTexture (drawingTextureSizeWidth, drawingTextureSizeHeight, 16, RenderTextureFormat.ARGB32);
		}
		actualFloodFillTexture = floodFillTexture [0];

		renderTextures = new RenderTexture[undoBufferSize];
		for (int i=0; i<undoBufferSize; i++) 
		{
			renderTextures [i] = new RenderTexture (drawingTextureSizeWidth, drawingTextureSizeHeight, 16, RenderTextureFormat.ARGB32);
		}
	}

	void Start ()
	{
		Camera kamera;
		kamera = GameObject.Find ("CameraHPDrawing").camera;
		renderTexture = kamera.targetTexture;
		actualRenderTexture = renderTexture;
		
		kamera = GameObject.Find ("CameraHPDrawing_temp").camera;
		tempRenderTexture = kamera.targetTexture;
	}

	void Update ()
	{
		// Clear the actual FloodFill-render-texture in the first 4 frames.
		if (textureInitCount < 4) 
		{
			// For the first four frames the first flood-fill slot is cleared to transparent white.
			// DrawTextures hides the fill layer during this time.
			if (textureInitCount <= 3)
				RenderTargetCopier.ClearRenderTarget(floodFillTexture[0], new Color(1,1,1,0));
			textureInitCount++;
		}


		ray = camera.ScreenPointToRay (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		Physics.Raycast (transform.position, ray.direction, out hit);
		if (hit.collider != null)
		{
			worldCoords = hit.point;
			textureCoords = hit.textureCoord;
		}

		// Slot references change only here, so a ring position moved during a frame takes effect
		// from the next Update.
		actualFloodFillTexture = floodFillTexture [undoBufferFloodFillPos];
		nextFloodFillTexture = floodFillTexture [Next (undoBufferFloodFillPos)];

		actualRenderTexture = renderTexture;
		actualRenderTextureSaveSlot = renderTextures [undoBufferRenderPos];
		lastRenderTextureSaveSlot = renderTextures [Before (undoBufferRenderPos)];
		nextRenderTextureSaveSlot = renderTextures [Next (undoBufferRenderPos)];
	}

	void OnGUI ()
	{
	}

	/// <summary>
	/// Uses GUI calls, so it has to be called from an OnGUI pass. It draws fill, then lines, then
	/// the temporary layer on top.
	/// </summary>
	public static void DrawTextures ()
	{
		if (textureInitCount > 3) 
			GUI.DrawTexture (drawingTextureRect, actualFloodFillTexture);
		GUI.DrawTexture (drawingTextureRect, actualRenderTexture);
		GUI.DrawTexture (drawingTextureRect, tempRenderTexture);
	}

	public static void ClearActualFloodFillTexture ()
	{
		RenderTargetCopier.ClearRenderTarget(actualFloodFillTexture, new Color(1,1,1,0));
	}

	public static void ClearActualDrawing ()
	{
		ClearActualFloodFillTexture ();
		RenderTargetCopier.ClearRenderTarget(actualRenderTexture, new Color(1,1,1,0));
	}

	/// <summary>
	/// Blends fill and lines over an opaque white background and reads the result into a new
	/// Texture2D that the caller owns. The temporary layer is not included.
	/// </summary>
	public static Texture2D GetActualPainting ()
	{
		RenderTexture help = new RenderTexture (drawingTextureSizeWidth, drawingTextureSizeHeight, 16, RenderTextureFormat.ARGB32);
		RenderTargetCopier.ClearRenderTarget(help, new Color(1,1, 1, 1));
		RenderTargetCopier.CopyTexturesAlphaBlending (actualFloodFillTexture, help);
		RenderTargetCopier.CopyTexturesAlphaBlending (actualRenderTexture, help);

		Rect rectF = new Rect (0, 0, drawingTextureSizeWidth, drawingTextureSizeHeight);
		Texture2D texLine = new Texture2D (drawingTextureSizeWidth, drawingTextureSizeHeight, TextureFormat.RGBA32, false);
		RenderTexture.active = help;
		texLine.ReadPixels (rectF, 0, 0);
		RenderTexture.active = null;
		Destroy (help);
		return texLine;
	}
	public static Texture2D GetActualLinePainting ()
	{
		Rect rectF = new Rect (0, 0, drawingTextureSizeWidth, drawingTextureSizeHeight);

		Texture2D texLine = new Texture2D (drawingTextureSizeWidth, drawingTextureSizeHeight, TextureFormat.RGBA32, false);

		// Renders the line camera once so that its target is up to date before reading it back.
		Camera kamera = GameObject.Find ("CameraHPDrawing").camera;

		kamera.Render ();
		RenderTexture.active = kamera.targetTexture;
		texLine.ReadPixels (rectF, 0, 0);

		RenderTexture.active = null;
		return texLine;
	}

	public static Texture2D GetActualFloodFillPainting ()
	{
		Rect rectF = new Rect (0, 0, drawingTextureSizeWidth, drawingTextureSizeHeight);
		Texture2D texLine = new Texture2D (drawingTextureSizeWidth, drawingTextureSizeHeight, TextureFormat.RGBA32, false);
		RenderTexture.active = actualFloodFillTexture;
		texLine.ReadPixels (rectF, 0, 0);
		RenderTexture.active = null;
		return texLine;
	}

	/// <summary>
	/// These setters overwrite the live layers without recording an undo step.
	/// </summary>
	public static void SetActualLinePainting (Texture2D texture)
	{
		Camera kamera = GameObject.Find ("CameraHPDrawing").camera;
		RenderTargetCopier.CopyTexturesNoBlending (texture, kamera.targetTexture);
	}
	
	public static void SetActualFloodFillPainting (Texture2D texture)
	{
		RenderTargetCopier.CopyTexturesNoBlending (texture, actualFloodFillTexture);
	}

	/// <summary>
	/// Negative coordinates are ignored. The current fill layer is copied into the next slot and
	/// filled there, with the line layer as the border source. Advancing the position then makes
	/// that slot current from the next Update.
	/// </summary>
	public static void FloodFill (int x, int y, Color color)
	{
		if(x < 0 || y < 0){
			return;
		}

		Color whiteBorderColor = new Color (0.3f, 0.3f, 0.3f, 0);

		RenderTargetCopier.CopyTexturesNoBlending (actualFloodFillTexture, nextFloodFillTexture);
		FloodFill ff = GameObject.Find ("PainterCamera").GetComponent<FloodFill> ();
		ff.FillRenderTarget (x, y, color, whiteBorderColor, 
		                     actualRenderTexture, nextFloodFillTexture, 3);

		undoBufferFloodFillPos = Next (undoBufferFloodFillPos);
		isUndoFloodFill [undoBufferPos] = true;
		undoBufferPos = Next (undoBufferPos);
		undoSteps = 0;
		
		if (undoBufferFillRate < undoBufferSize-1)
			undoBufferFillRate++;
	}

	public static void ResetUndoRedoFunctionality ()
	{
		undoBufferFillRate = 0;
		undoSteps = 0;
	}

	/// <summary>
	/// Call before drawing a line. It saves the line layer into the current snapshot slot and then
	/// advances, so that slot holds the pre-draw state.
	/// </summary>
	public static void PrepareLineDraw ()
	{
		RenderTargetCopier.CopyTexturesNoBlending (actualRenderTexture, actualRenderTextureSaveSlot);
		undoBufferRenderPos = Next (undoBufferRenderPos);
		isUndoFloodFill [undoBufferPos] = false;
		undoBufferPos = Next (undoBufferPos);
		undoSteps = 0;
		
		if (undoBufferFillRate < undoBufferSize-1)
			undoBufferFillRate++;
	}

	/// <summary>
	/// Steps back one position and reverts that step. It stops after size - 1 undos or when nothing
	/// is left to undo.
	/// </summary>
	public static void UndoLastStep ()
	{
		if (undoSteps == undoBufferSize-1)
			return;
		if (undoBufferFillRate == 0)
			return;
		undoBufferPos = Before(undoBufferPos);
		if (isUndoFloodFill [undoBufferPos])
			UndoFloodFill ();
		else
			UndoRender ();
		undoSteps ++;
		undoBufferFillRate--;
	}

	/// <summary>
	/// Reapplies the step at the current position and then moves forward.
	/// </summary>
	public static void RedoLastStep ()
	{
		if (undoSteps == 0)
			return;

		if (isUndoFloodFill [undoBufferPos])
			RedoFloodFill ();
		else
			RedoRender ();

		undoBufferPos = Next(undoBufferPos);
		undoSteps --;
		undoBufferFillRate++;

	}
	
	/// <summary>
	/// Example: after a line drawn at position 3, slot 2 holds the earlier state. Undo saves the
	/// current drawing to slot 3, restores slot 2 and moves to 2. Redo later copies slot 3 back.
	/// </summary>
	public static void UndoRender ()
	{
		RenderTargetCopier.CopyTexturesNoBlending (actualRenderTexture, actualRenderTextureSaveSlot);
		RenderTargetCopier.CopyTexturesNoBlending (lastRenderTextureSaveSlot, actualRenderTexture);

		undoBufferRenderPos = Before(undoBufferRenderPos);
	}

	public static void RedoRender ()
	{
		RenderTargetCopier.CopyTexturesNoBlending (nextRenderTextureSaveSlot, actualRenderTexture);

		undoBufferRenderPos = Next(undoBufferRenderPos);
	}

	/// <summary>
	/// Every fill has its own slot, so undo and redo only move the position.
	/// </summary>
	public static void UndoFloodFill ()
	{
		undoBufferFloodFillPos = Before (undoBufferFloodFillPos);
	}
	
	public static void RedoFloodFill ()
	{
		undoBufferFloodFillPos = Next (undoBufferFloodFillPos);
	}

	private static int Next (int n)
	{
		if (n == undoBufferSize - 1)
			return 0;
		return n + 1;
	}
	
	private static int Before (int n)
	{
		if (n == 0)
			return undoBufferSize - 1;
		return n - 1;
	}
}
