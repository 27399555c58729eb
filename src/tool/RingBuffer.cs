/*
 * Circular byte queue with the same layout and index rules as RingBuffer_C. The array and size are
 * private, and Enqueue, Dequeue, Peek, IsEmpty and GetAllData lock on the array. _nHead marks the
 * oldest byte and _nTail the next write slot, and equal values mean empty. As a result, a size-n
 * buffer holds n-1 bytes, and Enqueue on a full buffer drops the oldest byte rather than failing.
 * The head and tail stay public fields, so code outside the class can move them without taking the
 * lock.
 */
using System;
using System.Collections.Generic;
using Usb_can;

namespace Usb_can.tool
{
    public class RingBuffer
    {
        private readonly byte[] _buffer;

        private readonly int _nSize;

        /// <summary>
        /// Oldest stored byte. Writable from outside, and such writes skip the lock.
        /// </summary>
        public int _nHead;

        /// <summary>
        /// Next write position. It wraps to 0, and it equals _nHead only when the queue is empty.
        /// </summary>
        public int _nTail;

        /// <summary>
        /// 获取当前队列中的数据量
        /// </summary>
        public int Count
        {
            get
            {
                if (_nTail == _nHead)
                {
                    return 0;
                }
                else if (_nTail <= _nHead)
                {
                    // Wrapped case: for example, size 8, head 6 and tail 2 give 2 + 8 - 6 = 4
                    // bytes stored at 6, 7, 0 and 1.
                    return _nTail + _nSize - _nHead;
                }
                else
                {
                    return _nTail - _nHead;
                }
            }
        }

        /// <summary>
        /// 队头索引
        /// </summary>
        public int HeadIndex
        {
            get
            {
                return _nHead;
            }
        }

        /// <summary>
        /// 队尾索引
        /// </summary>
        public int TailIndex
        {
            get
            {
                return _nTail;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nMaxLen">列队最大长度</param>
        public RingBuffer(int nMaxLen)
        {
            _nSize = nMaxLen;
            _nTail = _nHead = 0;
            _buffer = new byte[nMaxLen];
        }

        public int get_queue_left_size()
        {

           // The slot that keeps tail and head apart is never usable, so an empty buffer reports
           // size - 1 free bytes, as many as fit before overwriting starts.
           return _nSize - 1 - ((_nTail-_nHead+ _nSize) % _nSize);
        }

        /// <summary>
        /// 入队
        /// </summary>
        public void Enqueue(byte nData)
        {
            // Holding the array lock makes the write and both index moves one step for any other
            // code that locks the same array.
            lock (_buffer)
            {
                _buffer[_nTail] = nData;
                _nTail = (_nTail + 1) % _nSize;

                if (_nTail == _nHead)
                {
                    // Full buffer: the head advances to discard the oldest byte, so the newest
                    // size - 1 bytes are kept.
                    _nHead = (_nHead + 1) % _nSize;
                }
            }
        }
        /// <summary>
        /// 出队
        /// </summary>
        public byte Dequeue()
        {
            if (_nTail == _nHead)
            {
                // The emptiness test runs before the lock is taken.
                throw new InvalidOperationException("队列为空");
            }

            lock (_buffer)
            {
                byte result = _buffer[_nHead];
                _nHead = (_nHead + 1) % _nSize;
                return result;
            }
        }
        public void Clear()
        {
            // Locks the instance rather than the array, so this does not wait for a thread that
            // holds the array lock.
            lock (this)
            {
                _nTail = 0;
                _nHead = 0;
            }
        }

        /// <summary>
        /// 获取队头信息，但是不会删除队头
        /// </summary>
        public byte Peek()
        {
            if (_nTail == _nHead)
            {
                throw new InvalidOperationException("队列为空");
            }

            lock (_buffer)
            {
                // Reads without moving the head, so a following Dequeue returns the same byte.
                return _buffer[_nHead];
            }
        }

        /// <summary>
        /// 队列是否为空
        /// </summary>
        public bool IsEmpty()
        {
            if (_nTail == _nHead)
            {
                return true;
            }
            lock (_buffer)
            {
                return false;
            }
        }

        /// <summary>
        /// 队尾数据
        /// </summary>
        public double Tail()
        {
            if (_nTail == _nHead)
            {
                throw new InvalidOperationException("队列为空");
            }

            if (_nTail == 0)
            {
                // The newest byte sits just before the tail, which wraps back to the last slot
                // when the tail is 0.
                return _buffer[_nSize - 1];
            }
            else
            {
                return _buffer[_nTail - 1];
            }
        }

        /// <summary>
        /// 获取指定索引的数据
        /// </summary>
        /// <param name="nDataIndex">从列队头开始的索引</param>
        public double GetDataByIndex(int nDataIndex)
        {
            // 先计算其起始点
            int nDataPos = GetPosByIndex(nDataIndex);

            return GetDataByPos(nDataPos);
        }

        /// <summary>
        /// 获取指定数据的起始位置
        /// </summary>
        /// <param name="nIndex">从列队头开始的索引</param>
        /// <returns></returns>
        public int GetPosByIndex(int nIndex)
        {
            if (nIndex >= _nSize)
            {
                throw new InvalidOperationException("非法索引");
            }
            if (_nTail == _nHead)
            {
                throw new InvalidOperationException("队列为空");
            }

            // Maps a count from the head to an array slot by adding and subtracting the size once.
            // Size 8, head 6 and index 3 give slot 1.
            int nPos = _nHead + nIndex;
            if (nPos >= _nSize)
            {
                nPos = nPos - _nSize;
            }

            // Rejects slots outside the stored range, so an index at or past Count throws even
            // though it is below the size.
            if (IsExistsThePos(nPos))
            {
                return nPos;
            }
            else
            {
                throw new InvalidOperationException("指定索引处超出范围");
            }
        }

        /// <summary>
        /// 获取指定起始位置的数据
        /// </summary>
        /// <param name="nPos">起始索引</param>
        /// <returns></returns>
        public double GetDataByPos(int nPos)
        {
            if (IsExistsThePos(nPos))
            {
                // Returns the byte widened to double.
                return _buffer[nPos];
            }
            else
            {
                throw new InvalidOperationException("指定索引超出范围");
            }
        }

        /// <summary>
        /// 是否存在指定位置的数据
        /// </summary>
        /// <param name="nPos">要判断的位置</param>
        /// <returns></returns>
        public bool IsExistsThePos(int nPos)
        {
            if (nPos >= _nSize || nPos < 0 || _nHead == _nTail)
            {
                return false;
            }

            // When the data does not wrap, valid slots run from head up to, but not including,
            // tail.
            if (_nTail > _nHead)
            {
                return nPos >= _nHead && nPos < _nTail;
            }

            // When the data wraps, valid slots are those from head to the end and those before
            // tail.
            return nPos < _nTail || nPos >= _nHead;
        }

        public double[] GetAllData()
        {
            if (_nTail == _nHead)
            {
                // An empty queue gives null, so callers must check before reading the array.
                return null;
            }

            lock (_buffer)
            {
                List<double> list = new List<double>();
                if (_nHead < _nTail)
                {
                    for (int i = _nHead; i < _nTail; i++)
                    {
                        list.Add(_buffer[i]);
                    }
                }
                else
                {
                    // Copies the part from head to the array end first, then the part from 0 up to
                    // tail, so the result is in arrival order.
                    for (int i = _nHead; i < _nSize; i++)
                    {
                        list.Add(_buffer[i]);
                    }

                    for (int i = 0; i < _nTail; i++)
                    {
                        list.Add(_buffer[i]);
                    }
                }

                return list.ToArray();
            }
        }


    }
}
