// Stand-in for 2D Toolkit's tk2dSystem: the chosen asset platform ("1x", "2x").
public class tk2dSystem {
	public static string CurrentPlatform = "";
}
