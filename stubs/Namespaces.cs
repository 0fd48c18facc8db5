// Stand-in for the EasyMobile and HOTween libraries: namespaces the scripts import without using.
namespace EasyMobile
{
	internal class Marker
	{
	}
}

namespace Holoville.HOTween
{
	internal class Marker
	{
	}
}
