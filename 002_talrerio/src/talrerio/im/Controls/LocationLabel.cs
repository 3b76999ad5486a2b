/*
 * A Label subclass that adds no members; its constructor sets nothing.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
	public class LocationLabel :Label
    { 
		public LocationLabel()
		{
			
		} 
    }
}
