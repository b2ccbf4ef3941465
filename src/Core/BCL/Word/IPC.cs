/*
 * Carries calls from this process to a separately launched loader over a named pipe, using
 * length-prefixed binary messages. The constructor starts the loader with a fresh pipe name and
 * connects. A caller then writes a call header (CallMethod, GetProperty, SetProperty or
 * ExecuteQuit), appends arguments with Send, and runs ExecuteRemote. ExecuteRemote exchanges
 * messages until the loader reports a final status, answering page-start and conversion-finished
 * callbacks in between by calling into pdf2word. After a successful call the reply stays in
 * receivedBuff, and Receive reads further values from it at receivedOffset; because these buffers
 * are shared, one call must finish before the next header is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Text;
using System.Runtime.CompilerServices;
using SolmeRen.BCL.Word;

namespace SolmeRen.Core.BCL.Word
{
    sealed class IPC : IDisposable
    {
        /// <summary>
        /// Stays null when the constructor gets settings with AutoStartLoader off; Dispose checks
        /// for that.
        /// </summary>
        readonly NamedPipeClientStream sandboxPipe;
        /// <summary>
        /// Outgoing message being built: a 12-byte header from SendCallHeader followed by Send
        /// arguments, or, after TransactRaw clears it, a callback acknowledgement.
        /// </summary>
        readonly List<byte> sendBuff;
        /// <summary>
        /// Last reply payload without its length prefix; its first 4 bytes are the function code
        /// ExecuteRemote dispatches on.
        /// </summary>
        byte[] receivedBuff;
        /// <summary>
        /// Read cursor into receivedBuff; ExecuteRemote sets it to 4, just past the code, and each
        /// Receive advances it by the bytes it consumed.
        /// </summary>
        int receivedOffset;
        /// <summary>
        /// Receives the page-start and conversion-finished callbacks that ExecuteRemote decodes.
        /// </summary>
        internal PDF2Word pdf2word;
        /// <summary>
        /// Sequential layout with Unicode strings lets the struct be marshaled by reference to
        /// CreateProcessAsUser; under the Win32 contract cb must hold the structure's size before
        /// the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO
        {
            public int cb;
            public readonly string lpReserved;
            public string lpDesktop;
            public readonly string lpTitle;
            public readonly int dwX;
            public readonly int dwY;
            public readonly int dwXSize;
            public readonly int dwYSize;
            public readonly int dwXCountChars;
            public readonly int dwYCountChars;
            public readonly int dwFillAttribute;
            public readonly int dwFlags;
            public readonly short wShowWindow;
            public readonly short cbReserved2;
            public readonly IntPtr lpReserved2;
            public readonly IntPtr hStdInput;
            public readonly IntPtr hStdOutput;
            public readonly IntPtr hStdError;
        }

        /// <summary>
        /// Filled by CreateProcessAsUser; under Win32 rules the returned process and thread handles
        /// belong to the caller and are released with CloseHandle.
        /// </summary>
        internal struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPC(PDF2Word pdf2word, int launchTimeout, PDF2WordLoaderSettings settings)
        {
            this.pdf2word = pdf2word;
            sendBuff = new List<byte>();
            // A null settings object counts as AutoStartLoader on; otherwise nothing is launched
            // and sandboxPipe stays null.
            if (settings == null || settings.AutoStartLoader)
            {
                // Format N gives 32 hex digits without braces or hyphens, so each instance gets a
                // distinct pipe name, which is passed as the loader's only argument so both ends
                // agree on it.
                var pipeName = string.Format("PDF2Word_{0:N}", Guid.NewGuid());
                var loader = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDF2WordLoader.exe"), pipeName)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                // Disposing the Process object only releases the local handle; the loader keeps
                // running.
                Process.Start(loader).Dispose();
                sandboxPipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
                // Waits up to launchTimeout milliseconds for the loader to create the server end;
                // Connect throws TimeoutException if it does not appear in time.
                sandboxPipe.Connect(launchTimeout);
            }
        }

        /// <summary>
        /// Overload with the default ANSI marshaling, taking the password as a managed string.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUserEx(
          string lpszUsername,
          string lpszDomain,
          string lpszPassword,
          int dwLogonType,
          int dwLogonProvider,
          out IntPtr phToken,
          IntPtr ppLogonSid,
          IntPtr ppProfileBuffer,
          IntPtr pdwProfileLength,
          IntPtr pQuotaLimits);

        /// <summary>
        /// Unicode overload taking the password as a pointer, so the caller can pass an unmanaged
        /// buffer such as one produced from a SecureString.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUserEx(
          string lpszUsername,
          string lpszDomain,
          IntPtr lpszPassword,
          int dwLogonType,
          int dwLogonProvider,
          out IntPtr phToken,
          IntPtr ppLogonSid,
          IntPtr ppProfileBuffer,
          IntPtr pdwProfileLength,
          IntPtr pQuotaLimits);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool ImpersonateLoggedOnUser(IntPtr hToken);

        /// <summary>
        /// CharSet.Auto selects the Unicode entry point on current Windows, matching the Unicode
        /// strings in STARTUPINFO.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags,
            IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool RevertToSelf();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the pipe is owned here; a null pipe (loader not auto-started) is skipped, and a
        /// call with false releases nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dispose(bool disposing)
        {
            Boolean disposed = sandboxPipe == null;
            if (!disposing)
            {
                return;
            }
            if (!disposed)
            {
                sandboxPipe.Dispose();
            }
        }

        /// <summary>
        /// Sends one framed message and blocks for one framed reply. Each frame is a 4-byte length
        /// from BitConverter in machine byte order, followed by the payload, so a bare 12-byte call
        /// header goes out as 16 bytes. lengthBytes is reused to receive the reply's length, since
        /// both are 4 bytes. sendBuff is cleared only after the reply arrives, so the next Send
        /// calls start a fresh message; if a write or read throws, its old contents remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        byte[] TransactRaw(byte[] sendRaw)
        {
            int receiveCount;
            Byte[] lengthBytes, reply;
            lengthBytes = BitConverter.GetBytes(sendRaw.Length);
            sandboxPipe.Write(lengthBytes, 0, lengthBytes.Length);
            sandboxPipe.Write(sendRaw, 0, sendRaw.Length);
            Read(lengthBytes);
            receiveCount = BitConverter.ToInt32(lengthBytes, 0);
            reply = new byte[receiveCount];
            Read(reply);
            sendBuff.Clear();
            return reply;
        }

        /// <summary>
        /// Pipe reads can return fewer bytes than asked, so this loops until data is full; a read
        /// of 0 means the loader closed its end and is reported as a communication error with
        /// ERROR_INTERNAL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Read(byte[] data)
        {
            int offset = 0, count;
            while (offset < data.Length)
            {
                count = sandboxPipe.Read(data, offset, data.Length - offset);
                if (count == 0)
                {
                    throw new PDF2WordException("Communication error", hrError.ERROR_INTERNAL);
                }
                offset += count;
            }
        }

        /// <summary>
        /// Starts a new request by discarding anything already in sendBuff and writing three 4-byte
        /// fields: function code, interface id and member id. Arguments added later with Send
        /// follow these 12 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SendCallHeader(uint function, int ifaceId, int memberId)
        {
            Byte[] data;

            sendBuff.Clear();
            data = BitConverter.GetBytes(function);
            sendBuff.AddRange(data);
            data = BitConverter.GetBytes(ifaceId);
            sendBuff.AddRange(data);
            data = BitConverter.GetBytes(memberId);
            sendBuff.AddRange(data);
        }


        /// <summary>
        /// CallMethod, GetProperty and SetProperty differ only in the function code; each only
        /// builds the header, and nothing is sent until ExecuteRemote runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallMethod(int ifaceId, int methodId)
        {
            SendCallHeader(3405691582u, ifaceId, methodId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetProperty(int ifaceId, Int32 propertyId)
        {
            SendCallHeader(4207809009u, ifaceId, propertyId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProperty(int ifaceId, Int32 propertyId)
        {
            SendCallHeader(4207804656u, ifaceId, propertyId);
        }

        /// <summary>
        /// Maps a status code to the text used in PDF2WordException; ERROR_UNKNOWN and any value
        /// without a case both give "Unknown error".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ErrorCodeToMessage(hrError errorCode)
        {
            string msg;
            switch (errorCode)
            {
                case hrError.ERROR_OPEN_APP:
                    msg = "Unable to open MS Word";
                    break;
                case hrError.ERROR_SET_APP_SETTING:
                    msg = "Unable to change Word application setting";
                    break;
                case hrError.ERROR_PASSWORD_PROTECTED:
                    msg = "The RTF document is password protected";
                    break;
                case hrError.ERROR_UNKNOWN:
                    msg = "Unknown error";
                    break;
                case hrError.ERROR_PROCESS_GONE:
                    msg = "MS Word terminated";
                    break;
                case hrError.ERROR_USER_CANCEL:
                    msg = "Operation canceled by user";
                    break;
                case hrError.ERROR_SAVEAS_DOC:
                    msg = "Unable to save a file to .DOC(X)";
                    break;
                case hrError.ERROR_CHECK_LICENSE_FAILED:
                    msg = "Check license failed";
                    break;
                case hrError.WARNING_JBIG2_IMAGES_SKIPPED:
                    msg = "Warning: JBIG2 images had been skipped";
                    break;
                case hrError.ERROR_CREATE_OUTFILE:
                    msg = "Cannot create output file";
                    break;
                case hrError.ERROR_LICENSE_EXPIRED:
                    msg = "License expired";
                    break;
                case hrError.ERROR_INVALID_SETUP:
                    msg = "This product is not setup correctly";
                    break;
                case hrError.ERROR_FILE_TIMEOUT:
                    msg = "Conversion timed out";
                    break;
                case hrError.ERROR_FEATURE_NOT_ENABLED:
                    msg = "This feature is not enabled with supplied license.  Please contact us at info@vendor.example to purchase a license.";
                    break;
                case hrError.ERROR_PERMISSIONS:
                    msg = "Permission error";
                    break;
                case hrError.ERROR_LOAD_LICENSE_MODULE:
                    msg = "Cannot load licensing module";
                    break;
                case hrError.ERROR_FILE_CONVERSION_TIMEOUT:
                    msg = "Operation timed out during .DOC(X) conversion";
                    break;
                case hrError.ERROR_USER_MISMATCH:
                    msg = "MS Word is run as different user";
                    break;
                case hrError.ERROR_SET_TEMP_DATA:
                    msg = "Unable to create temporary data";
                    break;
                case hrError.ERROR_PAGE_TOO_LARGE:
                    msg = "Page is too large";
                    break;
                case hrError.WARNING_MINUSCULE_FONTS_SKIPPED:
                    msg = "Warning: Minuscule fonts had been skipped";
                    break;
                case hrError.ERROR_OPEN_INPUTFILE:
                    msg = "Cannot open input file";
                    break;
                case hrError.ERROR_INVALID_PARAM:
                    msg = "Invalid input parameter";
                    break;
                case hrError.ERROR_CREATE_TMP_FILE:
                    msg = "Unable to create temporary file";
                    break;
                case hrError.ERROR_INTERNAL:
                    msg = "Internal error";
                    break;
                case hrError.ERROR_OUT_OF_MEMORY:
                    msg = "Out of memory";
                    break;
                case hrError.ERROR_DLL_NOTFOUND:
                    msg = "PDF2Word dll not found";
                    break;
                case hrError.ERROR_INVALID_LICENSE_KEY:
                    msg = "Invalid license";
                    break;
                default:
                    msg = "Unknown error";
                    break;
            }
            return msg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteRemote()
        {
            uint function, value;
            int startPage, endPage;
            string str;
            int status;
            int finished;
            while (true)
            {
                // Each pass sends whatever sendBuff holds: the request on the first pass, then the
                // acknowledgement built for the previous callback.
                receivedBuff = TransactRaw(sendBuff.ToArray());
                function = BitConverter.ToUInt32(receivedBuff, 0);
                receivedOffset = 4;
                // Final status: 0 returns with receivedBuff and receivedOffset left just after the
                // status, so the caller can Receive any result values; any nonzero value, warning
                // codes included, is thrown as PDF2WordException with its mapped message.
                if (function == 1027565u)
                {
                    Receive(out value);
                    if (value == 0u)
                    {
                        return;
                    }
                    throw new PDF2WordException(ErrorCodeToMessage((hrError)(int)value), (hrError)(int)value);
                }
                // Page-start callback: payload is start page, end page, then a length-prefixed
                // UTF-16 string. The handler's result goes back as the acknowledgement code
                // followed by the status, 8 bytes in all.
                if (function == 3737837220u)
                {
                    Receive(out startPage);
                    Receive(out endPage);
                    Receive(out str);
                    status = (int)pdf2word.FirePageStart(startPage, endPage, str);
                    Send(122605u);
                    Send(status);
                }
                else if (function == 3737837221u)
                {
                    // Conversion-finished callback carries one int; its acknowledgement is the
                    // code alone, with no status after it.
                    Receive(out finished);
                    pdf2word.FireConversionFinished(finished);
                    Send(122605u);
                }
                else
                {
                    // Any other code is treated as a communication error and ends the call.
                    throw new PDF2WordException("Communication error", hrError.ERROR_INTERNAL);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteQuit()
        {
            // Requests shutdown with interface and member 0 and then waits like any call, so
            // callbacks are still served and a nonzero status still throws.
            SendCallHeader(983039u, 0, 0);
            ExecuteRemote();
        }

        /// <summary>
        /// Send overloads append values in machine byte order with no padding; the loader must read
        /// them in the same order and sizes, and Receive mirrors them on the way back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(int value)
        {
            Byte[] data = BitConverter.GetBytes(value);
            sendBuff.AddRange(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(uint value)
        {
            Byte[] data = BitConverter.GetBytes(value);
            sendBuff.AddRange(data);
        }

        /// <summary>
        /// One byte, 1 or 0, matching the single byte Receive(out bool) consumes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(bool value)
        {
            sendBuff.Add(value ? (byte)1 : (byte)0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(double value)
        {
            Byte[] data = BitConverter.GetBytes(value);
            sendBuff.AddRange(data);
        }

        /// <summary>
        /// Length in UTF-16 code units, then the UTF-16LE bytes: "ab" becomes count 2 followed by 4
        /// bytes, 8 bytes in all. An empty string sends only the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(string value)
        {
            Byte[] data;
            Send(value.Length);
            data = Encoding.Unicode.GetBytes(value);
            sendBuff.AddRange(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(byte[] value)
        {
            // Count first; an empty array sends just a 0 count.
            Send(value.Length);
            if (value.Length <= 0)
            {
                return;
            }
            sendBuff.AddRange(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out int value)
        {
            // Reads at receivedOffset and advances it; reading past the end of receivedBuff makes
            // BitConverter throw.
            value = BitConverter.ToInt32(receivedBuff, receivedOffset);
            receivedOffset += sizeof(int);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out uint value)
        {
            value = BitConverter.ToUInt32(receivedBuff, receivedOffset);
            receivedOffset += sizeof(uint);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out bool value)
        {
            // ToBoolean treats any nonzero byte as true.
            value = BitConverter.ToBoolean(receivedBuff, receivedOffset);
            receivedOffset += sizeof(bool);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out double value)
        {
            value = BitConverter.ToDouble(receivedBuff, receivedOffset);
            receivedOffset += sizeof(double);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out string value)
        {
            Int32 count;
            Int32 length;
            Receive(out count);
            if (count <= 0)
            {
                value = string.Empty;
                return;
            }
            // count is in chars, so the byte length is doubled: a count of 3 reads 6 bytes. A
            // count of zero or less yields an empty string and consumes only the count.
            length = count * sizeof(char);
            value = Encoding.Unicode.GetString(receivedBuff, receivedOffset, length);
            receivedOffset += length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Receive(out byte[] value)
        {
            Int32 count;
            Receive(out count);
            value = new byte[count];
            // A count of 0 yields an empty array and consumes only the 4-byte count; otherwise
            // count bytes are copied out of receivedBuff.
            if (count <= 0)
            {
                return;
            }
            Buffer.BlockCopy(receivedBuff, receivedOffset, value, 0, count);
            receivedOffset += count;
        }
    }
}
