// The sound of burning buildings.
public class FireEffectsController : LoopingSoundController<FireEffectsController>
{
	private const string FILENAME = "Environment/Fire";

	public void Play() {
		Play(FILENAME, 1f);
	}
}
