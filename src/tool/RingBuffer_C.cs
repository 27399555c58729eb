/*
 * Fixed-size circular byte queue over one array. _nHead is the index of the oldest byte and _nTail
 * is where the next byte goes, and equal indexes mean empty. One slot always stays unused so that
 * full can be told from empty, so a size-n buffer holds at most n-1 bytes, and Enqueue past that
 * overwrites the oldest byte. Ringq_Push and Ringq_Poll move only an index the caller passes by
 * ref and leave _nHead and _nTail untouched. Their effect shows only once the caller writes that
 * index back.
 */
using System;
using System.Collections.Generic;

namespace Usb_can.tool
{
    public class RingBuffer_C
    {
        public readonly byte[] _buffer;

        public readonly int _nSize;

        /// <summary>
        /// Index of the oldest stored byte, which Dequeue and Peek read.
        /// </summary>
        public int _nHead;

        /// <summary>
        /// Index one past the newest byte, wrapping to 0 at the end of the array.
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
                    // Wrapped case: with size 10, head 8 and tail 3, the stored bytes sit at 8, 9,
                    // 0, 1 and 2, and 3 + 10 - 8 = 5.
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
        public RingBuffer_C(int nMaxLen)
        {
            // nMaxLen must be at least 2 to hold any data. With 1, every Enqueue moves the head
            // onto the tail and the queue reads as empty. With 0, Enqueue throws
            // IndexOutOfRangeException.
            _nSize = nMaxLen;
            _nTail = _nHead = 0;
            _buffer = new byte[nMaxLen];
        }

        public int get_queue_left_size()
        {

           // Size minus the unused slot minus bytes stored: head 8 and tail 3 in a size-10 buffer
           // give 10 - 1 - 5 = 4. An empty buffer reports size - 1, as many bytes as fit before
           // Enqueue begins overwriting.
           return _nSize - 1 - ((_nTail-_nHead+ _nSize) % _nSize);
        }

        public void Ringq_Push(byte nData, ref int tail_temp)
        {
            // Nothing here compares against the head, so the caller must already know there is
            // room, for example from get_queue_left_size.
            _buffer[tail_temp] = nData;
            tail_temp = (tail_temp +1) % _nSize;
        }

        public byte Ringq_Poll(ref int head_temp)
        {
            // There is no emptiness check, so the caller must already know a byte is stored at
            // head_temp.
            byte result = _buffer[head_temp];
            head_temp = (head_temp +1) % _nSize;

            return result;
        }

        /// <summary>
        /// 入队
        /// </summary>
        public void Enqueue(byte nData)
        {
                _buffer[_nTail] = nData;
                _nTail = (_nTail + 1) % _nSize;

                // When the write fills the last free slot, the head is pushed forward and the
                // oldest byte is lost. In a size-4 buffer, a fourth byte lands at 3, the tail
                // wraps to 0, and the head moves to 1, so Count stays 3.
                if (_nTail == _nHead)
                {
                    _nHead = (_nHead + 1) % _nSize;
                }
        }

        /// <summary>
        /// 出队
        /// </summary>

        public byte Dequeue()
        {
            // An empty queue throws InvalidOperationException rather than returning a default
            // byte.
            if (_nTail == _nHead)
            {
                throw new InvalidOperationException("队列为空");
            }

                byte result = _buffer[_nHead];
                _nHead = (_nHead + 1) % _nSize;
                return result;

        }


        public void Clear()
        {
                // Only the indexes are reset. The old bytes stay in the array but are no longer
                // counted.
                _nTail = 0;
                _nHead = 0;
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

                return _buffer[_nHead];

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
                return false;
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

            // A tail of 0 means the newest byte was written to the last array slot.
            if (_nTail == 0)
            {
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

            // Both steps validate, so an index outside the stored range throws instead of
            // returning a stale byte.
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

            // Offsets from the head and wraps once. Head 8 and index 3 in a size-10 buffer give
            // position 1, which counts as stored only if the tail is past 1. A negative index
            // lands outside the stored range and throws.
            int nPos = _nHead + nIndex;
            if (nPos >= _nSize)
            {
                nPos = nPos - _nSize;
            }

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
        public byte GetDataByPos(int nPos)
        {
            if (IsExistsThePos(nPos))
            {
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

            // Unwrapped case: the stored range is the single run from head up to, but not
            // including, tail.
            if (_nTail > _nHead)
            {
                return nPos >= _nHead && nPos < _nTail;
            }

            // Wrapped case: the stored range is from head to the array end plus from 0 up to tail.
            return nPos < _nTail || nPos >= _nHead;
        }

        public double[] GetAllData()
        {
            // Returns null for an empty queue, not an empty array.
            if (_nTail == _nHead)
            {
                return null;
            }

            // This is the only lock in the class, so it does not hold back Enqueue or Dequeue. The
            // bytes are copied oldest first as doubles.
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
