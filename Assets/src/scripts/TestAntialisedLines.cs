/*
 * Demo behaviour that redraws a set of sample lines every frame through an AntialiasedLines
 * component it attaches to its own GameObject. Each example either brackets DrawLine calls between
 * BeginDrawLine and EndDrawLine, or builds a polyline with DrawLineStart and DrawLineTo closed by
 * EndDrawLine. Start must run first: it creates the component and looks up the GameObjects named
 * ColorPicker and ColorAlphaPicker, whose colour and alpha one example uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TestAntialisedLines : MonoBehaviour 
{
    AntialiasedLines AALine;
    GameObject colorPicker;
    GameObject colorAlphaPicker;
    ColorPicker colorPickerScript;
    ColorAlphaPicker colorAlphaPickerScript;

    /// <summary>
    /// thickness and edgePixels are re-applied at the top of every Update, so inspector changes
    /// show on the next frame.
    /// </summary>
    public float thickness = 1.0f;
    public int edgePixels = 7;// This is the blur amount that is applied to the edges of the lines
    /// <summary>
    /// Horizontal stretch for the sine example only; y is computed from the unscaled x.
    /// </summary>
    public float sinusXScale = 1;

    //-------------------------------------------------------------------
    public void Start () 
    {
        AALine = gameObject.AddComponent<AntialiasedLines>(); // adds a antialised line as a behaviour to this gameobject
        colorPicker = GameObject.Find("ColorPicker");
        colorAlphaPicker = GameObject.Find("ColorAlphaPicker");
        colorPickerScript = colorPicker.GetComponent<ColorPicker>();
        colorAlphaPickerScript = colorAlphaPicker.GetComponent<ColorAlphaPicker>();
    }

    //-------------------------------------------------------------------
    public void Update()
    {
        // Here is how you can set other parameters
        AALine.SetDrawlineProperties(thickness, edgePixels);
        // ex
        AALine.BeginDrawLine();
        // Two segments sharing the vertex (-10, 38), drawn in one batch.
        AALine.DrawLine(100f, 20f, -10f, 38f, Color.white, Color.white);
        AALine.DrawLine(-10f, 38f, -15f, 80f, Color.white, Color.white);
        AALine.EndDrawLine();
        // ex
        AALine.BeginDrawLine();
        float x1 = 0; 
        float y1 = 0;
        float x2 = 0;
        float y2 = 0;

        float step = 1;

        // 200 one-unit segments from x=-100 to 100. Because y = 30·sin(2πx/100) has period 100,
        // this draws two full waves of amplitude 30. Each segment recomputes both of its ends.
        for (x1 = -100; x1 < 100; x1 += step)
        {
            y1 = 30 * Mathf.Sin(x1 * 2 * (float)Math.PI / 100);
            x2 = x1 + step;
            y2 = 30 * Mathf.Sin(x2 * 2 * (float)Math.PI / 100);

            AALine.DrawLine(x1 * sinusXScale, y1, x2 * sinusXScale, y2, Color.white, Color.white);
        }
        AALine.EndDrawLine();
        // ex
        AALine.DrawLineStart(-93f, -83f, Color.red);
        AALine.DrawLineTo(138f, 10f);
        AALine.DrawLineTo(0f, 38f);
        AALine.DrawLineTo(-5f, 90f);
        AALine.DrawLineTo(-93f, -33f);
        AALine.EndDrawLine();
        // ex
        int i;
        // Five control points are fitted with AkimaSpline and sampled; consecutive samples are
        // joined by short cyan lines. Rasterizing never samples t=1, so the curve stops just short
        // of (-103, -43).
        List<Vector2> LinePlist = new List<Vector2>();
        LinePlist.Add(new Vector2(-103f, -93f));
        LinePlist.Add(new Vector2(128f, 0f));
        LinePlist.Add(new Vector2(-10f, 28f));
        LinePlist.Add(new Vector2(-15f, 80f));
        LinePlist.Add(new Vector2(-103f, -43f));

        cAkima curve = AkimaSpline.AkimaSetTracePoints(LinePlist, LinePlist.Count);
        float pixelStep = 2.5f;
        List<Vector2> points = AkimaSpline.AkimaRasterize(curve, pixelStep);
        int quantity = points.Count;

        AALine.BeginDrawLine();
        for (i = 0; i < quantity - 1; i++)
        {
            AALine.DrawLine(points[i].x, points[i].y, points[i + 1].x, points[i + 1].y, Color.cyan, Color.cyan);
        }
        AALine.EndDrawLine();
        // ex
        x2 = -90; 
        y2 = -95; 
        // Quarter fan of 90 lines of length 80 from (-90, -95). angulo converts degrees to
        // radians, and sin is used on x and cos on y, so i1=0 points along +y and i1=89 almost
        // along +x. Each line is its own Begin/End batch, and both ends are offset by half a unit.
        float r = 80;
        float angulo = 3.1415926f/180;
        for (float  i1 = 0; i1 < 90; i1++)
        {
            x1 = r * Mathf.Sin(i1 * angulo);
            y1 = r * Mathf.Cos(i1 * angulo);

            AALine.BeginDrawLine();
            AALine.DrawLine(x2 + x1 +.5f, y2 + y1 +.5f, x2 +.5f, y2 +.5f, Color.white, Color.white);
            AALine.EndDrawLine();
        }
        // ex
        Color test = colorPickerScript.GetCurrentClickedColor();
        test.a = colorAlphaPickerScript.GetCurrentClickedAlphaColor();
        // Symmetric bell-shaped outline: x steps by 15 from -120 to 105, and heights are scaled by
        // 0.4, so the top plateau sits at 238·0.4 = 95.2.
        float sizeCoef = 15;
        float heighCoef = .4f;
        AALine.DrawLineStart(-8 * sizeCoef, 0, test);
        AALine.DrawLineTo(-7 * sizeCoef, 3 * heighCoef);
        AALine.DrawLineTo(-6 * sizeCoef, 14 * heighCoef);
        AALine.DrawLineTo(-5 * sizeCoef, 38 * heighCoef);
        AALine.DrawLineTo(-4 * sizeCoef, 76 * heighCoef);
        AALine.DrawLineTo(-3 * sizeCoef, 126 * heighCoef);
        AALine.DrawLineTo(-2 * sizeCoef, 184 * heighCoef);
        AALine.DrawLineTo(-1 * sizeCoef, 238 * heighCoef);
        AALine.DrawLineTo(0 * sizeCoef, 238 * heighCoef);
        AALine.DrawLineTo(1 * sizeCoef, 184 * heighCoef);
        AALine.DrawLineTo(2 * sizeCoef, 126 * heighCoef);
        AALine.DrawLineTo(3 * sizeCoef, 76 * heighCoef);
        AALine.DrawLineTo(4 * sizeCoef, 38 * heighCoef);
        AALine.DrawLineTo(5 * sizeCoef, 14 * heighCoef);
        AALine.DrawLineTo(6 * sizeCoef, 3 * heighCoef);
        AALine.DrawLineTo(7 * sizeCoef, 0 * heighCoef);
        AALine.EndDrawLine();
        // ex
        AALine.SetDrawlineProperties(20.0f, 2);
        AALine.DrawLineStart(-100f, -100f, test);
        AALine.DrawLineTo(100f, 100f);
        AALine.EndDrawLine();
        AALine.SetDrawlineProperties(2.0f, 2);
        // ex
        AALine.BeginDrawLine();
        // Closed quadrilateral in which each segment's second colour equals the next segment's
        // first, so both sides of every shared vertex get the same colour.
        AALine.DrawLine(-103f, -93f, 128f, 0f, Color.green, Color.red);
        AALine.DrawLine(128f, 0f, -10f, 28f, Color.red, Color.blue);
        AALine.DrawLine(-10f, 28f, -15f, 80f, Color.blue, Color.yellow);
        AALine.DrawLine(-15f, 80f, -103f, -43f, Color.yellow, Color.green);
        AALine.EndDrawLine();
        // ex
        AALine.BeginDrawLine();
        AALine.DrawLine(0f, 0f, 505f, 380f, Color.green, Color.red);
        AALine.EndDrawLine();
    }
}
