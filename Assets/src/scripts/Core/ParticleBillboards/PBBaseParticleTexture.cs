using UnityEngine;

// One texture of a particle billboard atlas (see IAtlasPreset): the atlas cell(s) it occupies and the size its
// billboards are drawn with. A texture spanning a block of cells is a flip-book animation, played cell by cell
// from (column, row) to (endColumn, endRow) at a frame rate between minFrameRate and maxFrameRate.
public class PBBaseParticleTexture {

	public Vector2 size;
	public int column;
	public int row;
	public int endColumn;
	public int endRow;
	public float minFrameRate;
	public float maxFrameRate;

	/// <summary>
	/// Single cell: the end cell equals the start cell and both frame rates are 0, so nothing is
	/// animated.
	/// </summary>
	public PBBaseParticleTexture(Vector2 size, int column, int row)
		: this(size, column, row, column, row, 0f, 0f) {
	}

	/// <summary>
	/// Values are stored unchecked; nothing here enforces that the end cell follows the start cell
	/// or that minFrameRate &lt;= maxFrameRate.
	/// </summary>
	public PBBaseParticleTexture(Vector2 size, int column, int row, int endColumn, int endRow, float minFrameRate, float maxFrameRate){
		this.size = size;
		this.column = column;
		this.row = row;
		this.endColumn = endColumn;
		this.endRow = endRow;
		this.minFrameRate = minFrameRate;
		this.maxFrameRate = maxFrameRate;
	}

}
