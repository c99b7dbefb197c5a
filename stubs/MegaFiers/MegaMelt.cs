// Stands in for the MegaFiers mesh-modifier package (Asset Store): the melt modifier; it keeps the value the code sets.
public class MegaMelt : MegaModifier
{
	public float Amount = 0.0f;
}
