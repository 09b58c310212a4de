/*
 * Tests the PowerPoint converter's character buffer: how tabs and control items are escaped with
 * U+E033 when read, how repeated tabs collapse, how GetIndexOfChar indexes the retained text, and
 * how clearing one shape's items spares the next shape's.
 */
using RentaZo.DocConverters.MSPowerPoint.Interop;
using RentaZo.DocConverters.PowerPointInteropWrappers;
using Xunit;

namespace BackEnd.Tests.PowerPoint
{
    public class BufferTests
    {
        /// <summary>
        /// Drains every unread item with GetChar into one string.
        /// </summary>
        private static string readAll(Buffer buffer)
        {
            string read = "";
            while (buffer.Count > 0)
            {
                read += buffer.GetChar();
            }
            return read;
        }

        [Fact]
        public void Tabs_BecomePartBreaks_AndRepeatsCollapse_AlsoAfterReads()
        {
            Buffer buffer = new Buffer(new MSPowerPointInteropConverter());
            buffer.AddChar('a', false);
            Assert.Equal("a", readAll(buffer));
            buffer.AddChar('\t', false);
            buffer.AddChar('\t', false);
            buffer.AddChar('b', false);
            // The two tabs come out as one U+E033 U+E020 pair, even after an earlier read emptied
            // the buffer.
            Assert.Equal("\uE033\uE020b", readAll(buffer));
        }

        [Fact]
        public void ControlItems_AreEscaped_RemovedOnRead_AndGetIndexOfCharCountsTextOnly()
        {
            Buffer buffer = new Buffer(new MSPowerPointInteropConverter());
            buffer.AddChar('x', false);
            // With the flag true, U+E000 is a control item and is read with a U+E033 prefix; the
            // literal U+E033 added next comes out doubled.
            buffer.AddChar('\uE000', true);
            buffer.AddChar('\uE033', false);
            buffer.AddChar('y', false);
            Assert.Equal("x\uE033\uE000\uE033\uE033y", readAll(buffer));

            // Left: x, the literal U+E033, y.
            Assert.Equal(2, buffer.GetIndexOfChar(1));
            Assert.Equal('\uE033', buffer[buffer.GetIndexOfChar(2)].Char);
            Assert.Equal(0, buffer.GetIndexOfChar(3));
            Assert.Equal(-1, buffer.GetIndexOfChar(4));
        }

        [Fact]
        public void ClearingAShapeRead_KeepsTheUnreadItemsOfTheNext()
        {
            Buffer buffer = new Buffer(new MSPowerPointInteropConverter());
            ShapeWrapper first = new ShapeWrapper();
            buffer.SetTextBoxValue(first);
            buffer.AddChar('a', false);
            buffer.SetTextBoxValue(new ShapeWrapper());
            buffer.AddChar('b', false);
            buffer.GetChar();

            // Only the first shape's items are cleared; the unread 'b' of the second shape is
            // still returned.
            buffer.ClearTextBoxValue(first);
            Assert.Equal("b", readAll(buffer));
        }
    }
}
