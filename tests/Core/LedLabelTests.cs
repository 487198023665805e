extern alias chipmunk;
using chipmunk::Chipmunk.Windows.Forms;
using Xunit;

namespace Chipmunk.Tests.Core
{
	/// <summary>
	/// The LED lines of the main window and the LED settings dialog.
	/// </summary>
	public class LedLabelTests
	{
		[Fact]
		public void ResizedLabelKeepsItsSegmentSizeOrItsRowsAndColumnsAsItsModeSays()
		{
			using (LedLabel label = new LedLabel())
			{
				label.Columns = 10;
				label.Width = 999;
				Assert.Equal(LedResizeMode.RetainSegmentSize, label.ResizeMode);
				Assert.Equal(1, label.Segment.Size);
				Assert.Equal(83, label.Columns);

				label.ResizeMode = LedResizeMode.RetainRowsAndColumns;
				label.Width = 2 * 83 * 12 + 4;
				Assert.Equal(2, label.Segment.Size);
				Assert.Equal(83, label.Columns);
			}
		}
	}
}
