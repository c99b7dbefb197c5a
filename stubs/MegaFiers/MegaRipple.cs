// Stands in for the MegaFiers mesh-modifier package (Asset Store): the ripple modifier; it keeps the values the code sets.
public class MegaRipple : MegaModifier
{
	public float amp = 0.0f;
	public float amp2 = 0.0f;
	public float wave = 1.0f;
	public bool animate = false;
}
