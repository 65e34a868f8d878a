// The city's ambient sound.
public class AmbientController : LoopingSoundController<AmbientController>
{
}
