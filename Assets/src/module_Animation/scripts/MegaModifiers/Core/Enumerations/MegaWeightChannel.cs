/// <summary>
/// Weight channel choice in RGBA order, with None last at value 4.
/// </summary>
public enum MegaWeightChannel { Red , Green , Blue , Alpha, None }
