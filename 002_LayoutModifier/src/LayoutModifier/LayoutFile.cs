using System.Windows.Forms;
using ACT12Addin;

namespace LayoutModifier
{
   /// <summary>
   /// Pairs a layout file name with a flag for whether that file already carries the tag.
   /// </summary>
   public class LayoutFile
    {
	
		public string m_FileName;
		public bool m_bHasWCTag;

		
		public LayoutFile ()
		{
			m_bHasWCTag = false;
		}
    }
}
