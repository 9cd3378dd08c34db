/*
 * Exchanges objects over a pipe as UTF-8 JSON text, one pipe message per object. SendMessage
 * serializes, writes the bytes in one call and flushes. ReceiveMessage gathers reads until the
 * message is complete, then deserializes.
 */
using System.IO;
using System.IO.Pipes;
using System.Text;
using Newtonsoft.Json;

namespace ZenvoTro.Business.ShellExtensionListener
{
    /// <summary>
    /// Exchanges JSON messages over a message mode pipe.
    /// </summary>
    public static class PipeStreamExtensions
    {
        /// <summary>
        /// Reads one message; <see langword="default"/> when it is empty.
        /// </summary>
        public static T ReceiveMessage<T>(this PipeStream pipe)
        {
            using (var message = new MemoryStream())
            {
                var buffer = new byte[4096];
                int read;
                do
                {
                    // Messages longer than 4096 bytes arrive over several reads. A read of zero
                    // means the other end closed, which also ends the loop.
                    read = pipe.Read(buffer, 0, buffer.Length);
                    message.Write(buffer, 0, read);
                }
                while (read > 0 && !pipe.IsMessageComplete);

                return message.Length == 0 ? default : JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(message.ToArray()));
            }
        }

        public static void SendMessage(this PipeStream pipe, object message)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            pipe.Write(bytes, 0, bytes.Length);
            pipe.Flush();
        }
    }
}
