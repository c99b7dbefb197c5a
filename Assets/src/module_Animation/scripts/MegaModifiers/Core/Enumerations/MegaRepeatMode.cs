/// <summary>
/// Repeat modes Loop, Clamp and PingPong; Loop is zero and the default.
/// </summary>
public enum MegaRepeatMode {  Loop, Clamp, PingPong }
