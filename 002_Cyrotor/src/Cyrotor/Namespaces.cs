// Namespaces that files import but take nothing from. An empty namespace is not written to the
// assembly, so each one that the game's assembly imports holds one internal marker type.
namespace Cyrotor.Unity.Design
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Unity.Framework.Extensions
{
}

namespace Cyrotor.Unity.Framework.Modding
{
}

namespace Cyrotor.Unity.Input
{
}

namespace Cyrotor.Unity.Network
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Unity.Simulation.Messaging
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Unity.Simulation.Orders
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Unity.Social
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Unity.Sound
{
	internal static class NamespaceMarker
	{
	}
}
