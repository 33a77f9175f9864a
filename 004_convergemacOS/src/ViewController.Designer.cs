using Foundation;

namespace converge.macOS
{
	partial class ViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
