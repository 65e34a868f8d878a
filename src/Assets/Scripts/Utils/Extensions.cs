// The extension namespaces some scripts import; nothing in them is called.
namespace UnityExtensions
{
	public static class UnityExtensions {}
}

namespace UniExtensions
{
	public static class UniExtensions {}
}
