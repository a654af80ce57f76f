/*
 * Keeps one pipe to the service open between calls. Connect must succeed before Transact, because
 * Transact uses the pipe without checking it. Each reply starts with an 8-byte header whose first
 * four bytes give the reply's full length, header included.
 */
using System;
using System.IO;
using System.IO.Pipes;
using JalraLia.NET.Common.Utils;
using MiraRen;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// Client end of the background service's named pipe (JalraLiaXBEliteService.XB_ELITE_PIPE_NAME).
    /// One Transact writes a whole request and reads the whole reply: a reply is as long as the
    /// Size in its header, of which up to responseSize bytes are kept.
    /// </summary>
    public class NativeNamedPipeClient
    {
        private const string PIPE_PREFIX = "\\\\.\\pipe\\";

        private NamedPipeClientStream _pipe;

        public bool Connect()
        {
            try
            {
                Close();
                // The constant holds the full pipe path, but NamedPipeClientStream takes the
                // server (".") and the bare name, so the prefix is cut off.
                string pipeName = JalraLiaXBEliteService.XB_ELITE_PIPE_NAME.Substring(PIPE_PREFIX.Length);
                _pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
                _pipe.Connect(JalraLiaXBEliteService.XB_ELITE_SERVICE_TIMEOUT);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "NativeNamedPipeClient.Connect");
                Close();
                return false;
            }
        }

        public bool IsConnected()
        {
            return _pipe != null && _pipe.IsConnected;
        }

        public void Transact(byte[] request, byte[] response, int responseSize)
        {
            _pipe.Write(request, 0, request.Length);
            _pipe.Flush();

            byte[] header = new byte[8];
            ReadExactly(header, 0, header.Length);
            // A length above int.MaxValue turns negative in the cast. Like any length under 8, it
            // is raised to 8, so no further bytes are read.
            int replySize = (int)BitConverter.ToUInt32(header, 0);
            if (replySize < header.Length)
            {
                replySize = header.Length;
            }
            byte[] reply = new byte[replySize];
            Buffer.BlockCopy(header, 0, reply, 0, header.Length);
            // The whole reply is read even when the caller keeps less, so the next reply starts at
            // its own header. With a length of 24 and responseSize 16, 16 more bytes are read and
            // the first 16 of the 24 are copied.
            ReadExactly(reply, header.Length, replySize - header.Length);
            Buffer.BlockCopy(reply, 0, response, 0, Math.Min(Math.Min(responseSize, response.Length), replySize));
        }

        public void Close()
        {
            _pipe?.Dispose();
            _pipe = null;
        }

        private void ReadExactly(byte[] buffer, int offset, int count)
        {
            // A pipe read may return fewer bytes than asked, so reading repeats until count is
            // met. A read of zero means the other end closed the pipe.
            while (count > 0)
            {
                int read = _pipe.Read(buffer, offset, count);
                if (read <= 0)
                {
                    throw new EndOfStreamException("The service closed the pipe");
                }
                offset += read;
                count -= read;
            }
        }
    }
}
