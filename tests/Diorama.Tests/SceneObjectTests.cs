/*
 * Checks the collapse and reset of cancer cells, collagen and capillaries on bare objects, without
 * loading a scene. Cell builds the set of components these wrappers read: renderer, mesh collider,
 * point cache, modifier and noise. The collapse tests call the collapse method once per frame
 * until it reports done, capped at 3000 frames, then check the final material values and what
 * reset restores.
 */
using UnityEngine;
using Xunit;

public class SceneObjectTests
{
	static GameObject Cell(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<MeshCollider>();
		go.AddComponent<MegaPointCache>();
		go.AddComponent<MegaModifyObject>();
		go.AddComponent<MegaNoise>();
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	[Fact]
	public void CancerCellsDeformThenFadeAndHide()
	{
		Engine.Fresh();
		GameObject root = new GameObject("tumour");
		Cell("cell_a", root.transform);
		Cell("cell_b", root.transform);
		// One CancerCell is made for each child of the root, which gives two here.
		CancerCell[] cells = CancerCell.InitCancerCells(root);
		Assert.Equal(2, cells.Length);

		int frames = 0;
		while (!CancerCell.CollapseCancerCells(cells) && frames < 3000) { Host.Frame(); frames++; }

		Assert.True(frames < 3000);
		foreach (CancerCell cell in cells)
		{
			Assert.False(cell.renderer.enabled);
			Assert.False(cell.modifyObject.enabled);
			Assert.Equal(1f, cell.renderer.material.GetFloat("_texLerp"));
			Assert.Equal(0f, cell.renderer.material.GetFloat("_fade"));
		}

		CancerCell.ResetCancerCells(cells);
		Assert.True(cells[0].renderer.enabled);
		Assert.Equal(CancerCell.COLLAPSE_STATES.PREPARE, cells[0].state);
	}

	[Fact]
	public void CollagenFadesOutFromItsFadeWhenItCollapses()
	{
		Engine.Fresh();
		Collagen collagen = new Collagen(Cell("collagen", null));
		// With fadeNum 2, the fade goes to the material property _fade2 that is read below.
		collagen.fadeNum = 2;
		collagen.Reset();
		collagen.ActivateRenderer();
		collagen.SetFade(0.8f);

		// After 200 calls the collagen is in the middle of its collapse, with the fade somewhere
		// between its start of 0.8 and zero.
		for (int i = 0; i < 200; i++) { collagen.Collapse(); Host.Frame(); }
		Assert.Equal(Collagen.COLLAPSE_STATES.COLLAPSE, collagen.state);
		float midway = collagen.material.GetFloat("_fade2");
		Assert.InRange(midway, 0.01f, 0.79f);

		int frames = 0;
		while (!collagen.Collapse() && frames < 3000) { Host.Frame(); frames++; }

		Assert.Equal(0f, collagen.material.GetFloat("_fade2"));
		Assert.False(collagen.renderer.enabled);
		Assert.False(collagen.collider.enabled);
	}

	[Fact]
	public void CappilaryPointCacheHoldsTheSetTimeUntilReset()
	{
		Engine.Fresh();
		Cappilary[] capillaries = { new Cappilary(Cell("cap_1", null)), new Cappilary(Cell("cap_2", null)) };

		// The set time must hold over 10 frames instead of playing on.
		Cappilary.SetCappilariesPointCacheTime(capillaries, 2.5f);
		Host.RunFrames(10);

		Assert.Equal(2.5f, capillaries[1].pointCache.time);
		Cappilary.ResetCappilaries(capillaries);
		Assert.Equal(0f, capillaries[0].pointCache.time);
	}
}
