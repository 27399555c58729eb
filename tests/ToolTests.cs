/*
 * The helpers under the window that need no window: the time stamp of Util and the free space
 * that both ring buffers report.
 */
using System;
using System.Globalization;
using Usb_can;
using Usb_can.tool;
using Xunit;

namespace Usb_can.Tests
{
    public class ToolTests
    {
        [Fact]
        public void Time_stamp_shows_the_hour_of_the_day()
        {
            string stamp = (string)typeof(Upg_frm).Assembly.GetType("Usb_can.Util").GetMethod("getTime").Invoke(null, null);
            DateTime time = DateTime.ParseExact(stamp, "yyyy/MM/dd HH:mm:ss.fff", CultureInfo.CurrentCulture);
            Assert.True(Math.Abs((DateTime.Now - time).TotalSeconds) < 5, stamp);
        }

        [Fact]
        public void Reported_free_space_fits_without_losing_a_byte()
        {
            RingBuffer_C ring_c = new RingBuffer_C(8);
            int free = ring_c.get_queue_left_size();
            int tail = ring_c._nTail;
            for (int i = 0; i < free; i++)
            {
                ring_c.Ringq_Push((byte)(i + 1), ref tail);
            }
            ring_c._nTail = tail;
            Assert.Equal(free, ring_c.Count);
            Assert.Equal(1, ring_c.Dequeue());

            RingBuffer ring = new RingBuffer(8);
            free = ring.get_queue_left_size();
            for (int i = 0; i < free; i++)
            {
                ring.Enqueue((byte)(i + 1));
            }
            Assert.Equal(free, ring.Count);
            Assert.Equal(1, ring.Dequeue());
        }
    }
}
