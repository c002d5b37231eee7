/*
 * Turns the asynchronous socket calls into blocking ones. Each operation resets a shared
 * ManualResetEvent, starts the async call, and waits on the event for up to timeout milliseconds.
 * Because every call shares that single event, calls on one instance must not overlap across
 * threads. A connection must be established before Send or Receive can do anything.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Net;

namespace QuaviVio
{
    public class SyncSocket
    {
        /// <summary>
        /// Reset before each operation and set by its Completed handler. It is also set directly
        /// when the call finishes synchronously, since Completed is not raised then.
        /// </summary>
        ManualResetEvent done = new ManualResetEvent(false);

        Socket s = null;
        /// <summary>
        /// -1 passed to WaitOne means wait without limit, which is the default until setTimeout is
        /// called.
        /// </summary>
        int timeout = -1;

        public bool EstablishTCPConnection(String host, int port)
        {
            SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
            try
            {
                // Opens an IPv4 TCP socket with Nagle disabled. DnsEndPoint lets the connect
                // resolve a host name.
                s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s.NoDelay = true;
                s.ReceiveBufferSize = 20 * 1024;
                s.SendBufferSize = 4 * 1024;
                socketArgs.RemoteEndPoint = new DnsEndPoint(host, port);
                socketArgs.Completed += delegate(object o, SocketAsyncEventArgs e)
                {
                    done.Set();
                };

                done.Reset();
                if (!s.ConnectAsync(socketArgs)) done.Set();
            }
            catch (Exception)
            {
                return false;
            }

            // Returns true only when the connect finished within the timeout and reported success.
            // Any exception while starting it returns false.
            return done.WaitOne(timeout) && socketArgs.SocketError == SocketError.Success;
        }

        public void setTimeout(int timeout)
        {
            this.timeout = timeout;
        }

        public int getTimeout()
        {
            return this.timeout;
        }

        public bool Send(byte[] data)
        {
            // Returns false before a successful EstablishTCPConnection, because s is still null.
            if (s != null)
            {
                SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
                try
                {
                    socketArgs.RemoteEndPoint = s.RemoteEndPoint;
                    socketArgs.UserToken = null;
                    socketArgs.Completed += delegate(object o, SocketAsyncEventArgs e)
                    {
                        done.Set();
                    };

                    socketArgs.SetBuffer(data, 0, data.Length);
                    done.Reset();
                    if (!s.SendAsync(socketArgs)) done.Set();
                }
                catch (Exception)
                {
                    return false;
                }
                // A send that does not complete within the timeout reports false.
                return done.WaitOne(timeout) && socketArgs.SocketError == SocketError.Success;
            }
            return false;
        }

        /// <summary>
        /// Returns the byte count, or -1 on a socket error, exception or aborted receive. It
        /// returns 0 when no socket exists or when the socket reports zero bytes.
        /// </summary>
        public int Receive(byte[] data)
        {
            int size = 0;
            if (s != null)
            {
                try
                {
                    SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
                    socketArgs.RemoteEndPoint = s.RemoteEndPoint;
                    socketArgs.SetBuffer(data, 0, data.Length);
                    socketArgs.Completed += delegate(object o, SocketAsyncEventArgs e)
                    {
                        if (e.SocketError == SocketError.Success)
                        {
                            size = e.BytesTransferred;
                        }
                        else
                        {
                            size = -1;
                        }
                        done.Set();
                    };
                    done.Reset();
                    // A synchronous completion does not raise Completed, so the size is taken here
                    // in the same way.
                    if (!s.ReceiveAsync(socketArgs)) { size = socketArgs.SocketError == SocketError.Success ? socketArgs.BytesTransferred : -1; done.Set(); }
                }
                catch (Exception)
                {
                    return -1;
                }

                if (!done.WaitOne(timeout))
                {
                    // closing ends the pending receive, so it cannot fill the buffer later
                    s.Close();
                    // After the socket is closed, this waits without limit for the aborted receive
                    // to complete, which leaves size at -1.
                    done.WaitOne();
                }
            }

            return size;
        }

        /// <summary>
        /// Calling this before any connection does nothing.
        /// </summary>
        public void Close()
        {
            if (s != null)
            {
                s.Close();
            }
        }

    }

}
