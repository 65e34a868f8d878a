// The police sirens while a crime goes on.
public class CrimeEffectsController : LoopingSoundController<CrimeEffectsController>
{
	private const string FILENAME = "Environment/Sirens";

	public void Play() {
		Play(FILENAME, 1f);
	}
}
