// Stand-in for BCL's PDF2Word loader process, which the program's IPC class drives over a named pipe. It serves one
// client on the pipe named by its argument and ends when the client goes. The conversion is the Aspose.Pdf stand-in's
// PDF to Word; setting a licence key is a licence check, and no key is valid. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace PDF2WordLoader
{
    internal static class Program
    {
        private const uint CallMethod = 3405691582u;
        private const uint GetProperty = 4207809009u;
        private const uint SetProperty = 4207804656u;
        private const uint Quit = 983039u;
        private const uint Result = 1027565u;
        private const uint PageStart = 3737837220u;
        private const uint Finished = 3737837221u;
        private const int CnvCancel = -1;
        private const int ErrorOpenInputFile = unchecked((int)0x80050003);
        private const int ErrorInvalidParam = unchecked((int)0x80050004);
        private const int ErrorInternal = unchecked((int)0x80050006);
        private const int ErrorInvalidLicenseKey = unchecked((int)0x8005000B);
        private const int ErrorUserCancel = unchecked((int)0x8005000E);

        private static Stream _pipe;

        public static int Main(string[] args)
        {
            using (var pipe = new NamedPipeServerStream(args[0], PipeDirection.InOut, 1))
            {
                pipe.WaitForConnection();
                _pipe = pipe;
                while (Serve())
                {
                }
            }
            return 0;
        }

        /// <summary>Answers one call; false when the client has gone or asked to quit.</summary>
        private static bool Serve()
        {
            var request = ReadFrame();
            if (request == null)
                return false;
            var function = request.UInt();
            request.Int();
            var member = request.Int();
            var answer = new Frame();
            int status;
            try
            {
                if (function == Quit)
                {
                    WriteFrame(new Frame().Add(Result).Add(0));
                    return false;
                }
                if (function == SetProperty)
                    status = member == 1 ? ErrorInvalidLicenseKey : 0;
                else if (function == GetProperty && member == 3)
                    status = Open(request.String(), null, request.String(), pdf => answer.Add(pdf.Pages.Count));
                else if (function == CallMethod && member == 2)
                {
                    string input = request.String(), output = request.String(), password = request.String();
                    status = Open(input, null, password, pdf => ToWord(pdf, input, request.Int(), request.Int(), () => new FileStream(output, FileMode.Create)));
                }
                else if (function == CallMethod && (member == 5 || member == 6))
                {
                    var input = member == 5 ? request.String() : null;
                    var content = member == 6 ? request.Bytes() : null;
                    var docx = new MemoryStream();
                    status = Open(input, content, request.String(), pdf => ToWord(pdf, input ?? string.Empty, request.Int(), request.Int(), () => docx));
                    answer.Add(docx.ToArray());
                }
                else
                    status = function == CallMethod && member == 0x23 ? 0 : ErrorInvalidParam;
            }
            catch (Exception)
            {
                status = ErrorInternal;
            }
            WriteFrame(new Frame().Add(Result).Add(status).Add(answer));
            return true;
        }

        /// <summary>Opens the PDF (a file, or its bytes) with its password and hands it on; an input that can't be
        /// opened is ERROR_OPEN_INPUTFILE.</summary>
        private static int Open(string path, byte[] content, string password, Func<Aspose.Pdf.Document, int> work)
        {
            Aspose.Pdf.Document pdf;
            try
            {
                pdf = content == null ? new Aspose.Pdf.Document(path, password) : new Aspose.Pdf.Document(new MemoryStream(content));
            }
            catch (Exception)
            {
                return ErrorOpenInputFile;
            }
            return work(pdf);
        }

        private static int Open(string path, byte[] content, string password, Action<Aspose.Pdf.Document> work)
        {
            return Open(path, content, password, pdf =>
            {
                work(pdf);
                return 0;
            });
        }

        /// <summary>Pages from..to (-1: the first, the last) to a .docx, with a page-start callback per page that the
        /// client may cancel, then the finished callback.</summary>
        private static int ToWord(Aspose.Pdf.Document pdf, string name, int from, int to, Func<Stream> output)
        {
            var count = pdf.Pages.Count;
            var first = from < 1 ? 1 : from;
            var last = to < 1 || to > count ? count : to;
            var pages = new Aspose.Pdf.Document();
            for (var number = first; number <= last; number++)
            {
                WriteFrame(new Frame().Add(PageStart).Add(number).Add(count).Add(name));
                var reply = ReadFrame();
                reply.UInt();
                if (reply.Int() == CnvCancel)
                    return ErrorUserCancel;
                pages.Pages.Add(pdf.Pages[number]);
            }
            using (var stream = output())
                pages.Save(stream, new Aspose.Pdf.DocSaveOptions());
            WriteFrame(new Frame().Add(Finished).Add(0));
            ReadFrame();
            return 0;
        }

        /// <summary>A length-framed message; null when the client has gone.</summary>
        private static Frame ReadFrame()
        {
            var length = ReadExactly(4);
            return length == null ? null : new Frame(ReadExactly(BitConverter.ToInt32(length, 0)));
        }

        private static byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = _pipe.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private static void WriteFrame(Frame frame)
        {
            var bytes = frame.Written.ToArray();
            var message = new byte[bytes.Length + 4];
            BitConverter.GetBytes(bytes.Length).CopyTo(message, 0);
            bytes.CopyTo(message, 4);
            _pipe.Write(message, 0, message.Length);
            _pipe.Flush();
        }
    }

    /// <summary>A message's values as IPC writes and reads them: little-endian numbers, strings as their length in
    /// characters and UTF-16, byte arrays as their length and bytes.</summary>
    internal class Frame
    {
        public readonly List<byte> Written = new List<byte>();
        private readonly byte[] _content;
        private int _offset;

        public Frame()
        {
        }

        public Frame(byte[] content)
        {
            _content = content;
        }

        public Frame Add(uint value)
        {
            Written.AddRange(BitConverter.GetBytes(value));
            return this;
        }

        public Frame Add(int value)
        {
            Written.AddRange(BitConverter.GetBytes(value));
            return this;
        }

        public Frame Add(string value)
        {
            Add(value.Length);
            Written.AddRange(Encoding.Unicode.GetBytes(value));
            return this;
        }

        public Frame Add(byte[] value)
        {
            Add(value.Length);
            Written.AddRange(value);
            return this;
        }

        public Frame Add(Frame other)
        {
            Written.AddRange(other.Written);
            return this;
        }

        public uint UInt()
        {
            _offset += 4;
            return BitConverter.ToUInt32(_content, _offset - 4);
        }

        public int Int()
        {
            _offset += 4;
            return BitConverter.ToInt32(_content, _offset - 4);
        }

        public string String()
        {
            var length = Int() * 2;
            _offset += length;
            return Encoding.Unicode.GetString(_content, _offset - length, length);
        }

        public byte[] Bytes()
        {
            var length = Int();
            var value = new byte[length];
            Array.Copy(_content, _offset, value, 0, length);
            _offset += length;
            return value;
        }
    }
}
