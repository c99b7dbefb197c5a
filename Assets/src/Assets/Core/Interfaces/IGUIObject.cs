using UnityEngine;

/**
 * Interface for users of GUI.
 */
public interface IGUIObject
{			
	/**
	 * Update bounds of user.
	 */
	void UpdateBounds();

	/**
	 * Get bounds of user.
	 * @returns New bounds of user.
	 */
	Rect GetBounds();
	
	/**
	 * Get depth of user.
	 * @returns Depth of user.
	 */
	int GetDepth();
}
