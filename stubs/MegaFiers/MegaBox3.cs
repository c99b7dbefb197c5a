// Stands in for the MegaFiers mesh-modifier package (Asset Store): the bounding box type of MegaModContext.bbox.
public class MegaBox3
{
}
