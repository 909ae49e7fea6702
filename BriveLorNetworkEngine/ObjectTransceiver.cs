using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using EvvaFen;

namespace BriveLorNetworkEngine
{
    public abstract class ObjectTransceiver
    {
        private MemoryStream _objectStream = new MemoryStream();
        private byte[] _readBuffer;
        /// <summary>
        /// The bytes of a size that the last read ended in, which go before the next read's.
        /// </summary>
        private byte[] _sizePart = new byte[0];
        private int _objectSize;
        private ManualResetEvent sendDone = new ManualResetEvent(true);
        private int _lastSendLength;

        /// <summary>
        /// Start listening for data.
        /// </summary>
        protected void StartListening(Socket source)
        {
            try
            {
                _readBuffer = new byte[1024];
                source.BeginReceive(_readBuffer, 0, _readBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveData), source);
            }
            catch (Exception)
            {
                DisconnectEnd(source);
            }
        }

        /// <summary>
        /// Handle the received object.
        /// </summary>
        /// <param name="o"></param>
        protected abstract void HandleObject(object o);

        /// <summary>
        /// Disconnect from the connection.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Try receiving the data.
        /// </summary>
        /// <param name="result"></param>
        private void ReceiveData(IAsyncResult result)
        {
            Socket source = (Socket)result.AsyncState;
            
            try
            {
                // Receive new stream of data.
                var byteCount = source.EndReceive(result);

                // No bytes means the other end has closed the connection.
                if (byteCount == 0)
                {
                    Disconnect();
                    return;
                }

                // A size that the last read ended in goes before this read's bytes.
                _readBuffer = _sizePart.Concat(_readBuffer.Take(byteCount)).ToArray();
                byteCount += _sizePart.Length;
                _sizePart = new byte[0];

                int byteOffset = 0;

                // An object whose handling closed the connection ends the read; whatever came
                // with it is not handled.
                while(byteOffset < byteCount && source.Connected)
                {
                    long position = _objectStream.Length;

                    if (position == 0)
                    {
                        // A size with no byte of its object after it waits for the next read, so
                        // that it is read whole and only once.
                        if (byteCount - byteOffset < 5)
                        {
                            _sizePart = _readBuffer.Take(byteCount - byteOffset).ToArray();
                            break;
                        }
                        _objectSize = GetByteCount();
                        // No object has a negative size, so the stream is corrupt.
                        if (_objectSize < 0)
                            throw new SerializationException("Negative object size.");
                        byteCount -= 4;
                    }

                    // Calculate byte count to add.
                    int bytesToAdd = byteCount - byteOffset;
                    if (bytesToAdd > _objectSize - position)
                        bytesToAdd = _objectSize - (int)position;

                    // Move to object stream.
                    MoveToObjectStream(bytesToAdd);
                    byteOffset += bytesToAdd;

                    // Check if we reached the end of an object.
                    if(_objectStream.Length == _objectSize)
                    {
                        // Reset obejct stream.
                        _objectStream.Position = 0;

                        // Create serializer.
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new NetworkObjectBinder();

                        HandleObject(formatter.Deserialize(_objectStream));
                        
                        _objectStream.Dispose();
                        _objectStream = new MemoryStream();
                    }
                }

                StartListening(source);
                
            }
            catch (SocketException)
            {
                DisconnectEnd(source);
            }
            catch (ObjectDisposedException)
            {
                DisconnectEnd(source);
            }
            catch (SerializationException)
            {
                DisconnectEnd(source);
            }
        }

        /// <summary>
        /// Restricts received objects to the network and game types and plain values.
        /// </summary>
        private sealed class NetworkObjectBinder : SerializationBinder
        {
            private static readonly Assembly NetworkAssembly = typeof(ObjectTransceiver).Assembly;
            private static readonly Assembly GameAssembly = typeof(Player).Assembly;

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type " + typeName + " in received object.");
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type.HasElementType)
                    return IsAllowed(type.GetElementType());

                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;

                if (type.Assembly == NetworkAssembly || type.Assembly == GameAssembly)
                    return true;

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;

                return type.IsGenericType
                    && type.Assembly == typeof(object).Assembly
                    && type.Namespace == "System.Collections.Generic";
            }
        }

        /// <summary>
        /// Read the first 4 bytes, unvide them from the stream, and return the integer.
        /// </summary>
        /// <returns></returns>
        private int GetByteCount()
        {
            byte[] sizeBytes = _readBuffer.Take(4).ToArray();
            Array.Reverse(sizeBytes);
            _readBuffer = _readBuffer.Skip(4).ToArray();
            return BitConverter.ToInt32(sizeBytes, 0);
        }

        /// <summary>
        /// Move a portion of the buffer to the object stream.
        /// </summary>
        /// <param name="byteCount"></param>
        private void MoveToObjectStream(int byteCount)
        {
            _objectStream.Write(_readBuffer, 0, byteCount);

            _readBuffer = _readBuffer.Skip(byteCount).ToArray();
        }

        /// <summary>
        /// Send an object to a destination.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="o"></param>
        public void SendObject(Socket destination, object o)
        {
            MemoryStream ms = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ms, o);

            byte[] byteLength = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(ms.Length));
            
            byte[] data = new byte[4 + ms.Length];
            Buffer.BlockCopy(byteLength, 4, data, 0, 4);
            Buffer.BlockCopy(ms.ToArray(), 0, data, 4, (int)ms.Length);
            ms.Close();
            

            sendDone.WaitOne();
            sendDone.Reset();

            try
            {
                _lastSendLength = data.Length;
                destination.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(ObjectSent), destination);
            }
            catch (Exception)
            {
                sendDone.Set();
                DisconnectEnd(destination);
            }
        }

        /// <summary>
        /// Called when the last used object is sent.
        /// </summary>
        /// <param name="result"></param>
        private void ObjectSent(IAsyncResult result)
        {
            try
            {
                Socket source = (Socket)result.AsyncState;
                source.EndSend(result);

                sendDone.Set();
                
            }
            catch (Exception)
            {
                sendDone.Set();
            }
        }

        /// <summary>
        /// Disconnect from the pipe, once the last object sent has gone.
        /// </summary>
        /// <param name="socket"></param>
        public void DisconnectEnd(Socket socket)
        {
            sendDone.WaitOne();
            try
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }
    }
}
