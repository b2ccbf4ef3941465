/*
 * Wraps a conversion engine reached over an IPC channel and turns each property assignment or
 * method call into one remote request. Every request follows the same sequence. It starts with a
 * header (SetProperty, CallMethod or GetProperty) that carries this instance's id and a numeric
 * code, then sends the arguments in order, calls ExecuteRemote, and finally calls Receive when a
 * result comes back. The channel is created lazily on first use from LaunchTimeout and
 * LoaderSettings, so those two fields must be set before touching any other member. Page-start and
 * conversion-finished notifications come back through the internal Fire methods into the
 * subscribed events.
 */
namespace SolmeRen.BCL.Word
{
    using SolmeRen.Core.BCL.Word;
    using System;
    using System.Threading;

    public sealed class PDF2Word : IDisposable
    {
        /// <summary>
        /// Read only when the IPC channel is constructed; changing it afterwards has no effect
        /// until Dispose clears the channel and a later call rebuilds it.
        /// </summary>
        public PDF2WordLoaderSettings LoaderSettings;
        /// <summary>
        /// Passed to the IPC constructor as its launch timeout; like LoaderSettings, it is consumed
        /// once, when Ipc first creates the channel.
        /// </summary>
        public int LaunchTimeout = 0x5dc;
        private IPC m_ipc;
        /// <summary>
        /// Obtained from the factory in the field initializer, so every instance has its id before
        /// any constructor code runs; it is the first argument of every remote header.
        /// </summary>
        private readonly int id = PDF2WordFactory.PDF2Word_create();
        /// <summary>
        /// Backing delegates for the two events; null means no subscriber, which the Fire methods
        /// check before invoking.
        /// </summary>
        private OnPageStartEventHandler onPageStart;
        private OnConversionFinishedEventHandler onConversionFinished;

        /// <summary>
        /// Subscription uses a compare-and-swap loop rather than a lock. It builds the combined
        /// delegate from a snapshot and stores it only if the field still holds that snapshot.
        /// Otherwise it retries with the newer value, so two threads subscribing at once do not
        /// overwrite each other.
        /// </summary>
        public event OnPageStartEventHandler OnPageStart
        {
            add
            {
                OnPageStartEventHandler Source = this.onPageStart;
                OnPageStartEventHandler comparand;
                do
                {
                    comparand = Source;
                    OnPageStartEventHandler objB = comparand + value;
                    Source = Interlocked.CompareExchange<OnPageStartEventHandler>(ref this.onPageStart, objB, comparand);
                }
                while (!ReferenceEquals(Source, comparand));
            }
            remove
            {
                OnPageStartEventHandler Source = this.onPageStart;
                OnPageStartEventHandler comparand;
                do
                {
                    comparand = Source;
                    // Delegate.Remove returns null once the last handler is gone, which resets the
                    // field to the no-subscriber state.
                    OnPageStartEventHandler objB = (OnPageStartEventHandler) Delegate.Remove(comparand, value);
                    Source = Interlocked.CompareExchange<OnPageStartEventHandler>(ref this.onPageStart, objB, comparand);
                }
                while (!ReferenceEquals(Source, comparand));
            }
        }

        /// <summary>
        /// Same lock-free add/remove pattern as OnPageStart, applied to the conversion-finished
        /// delegate.
        /// </summary>
        public event OnConversionFinishedEventHandler OnConversionFinished
        {
            add
            {
                OnConversionFinishedEventHandler Source = this.onConversionFinished;
                OnConversionFinishedEventHandler comparand;
                do
                {
                    comparand = Source;
                    OnConversionFinishedEventHandler objB = comparand + value;
                    Source = Interlocked.CompareExchange<OnConversionFinishedEventHandler>(ref this.onConversionFinished, objB, comparand);
                }
                while (!ReferenceEquals(Source, comparand));
            }
            remove
            {
                OnConversionFinishedEventHandler Source = this.onConversionFinished;
                OnConversionFinishedEventHandler comparand;
                do
                {
                    comparand = Source;
                    OnConversionFinishedEventHandler objB = (OnConversionFinishedEventHandler) Delegate.Remove(comparand, value);
                    Source = Interlocked.CompareExchange<OnConversionFinishedEventHandler>(ref this.onConversionFinished, objB, comparand);
                }
                while (!ReferenceEquals(Source, comparand));
            }
        }

        /// <summary>
        /// Settings are write-only and take effect immediately. Each assignment creates the channel
        /// if needed and performs a full remote round trip, so the remote side, not this object,
        /// holds the current values.
        /// </summary>
        public string LicenseKey
        {
            set
            {
                Ipc.SetProperty(this.id, 1);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public int JpegQuality
        {
            set
            {
                Ipc.SetProperty(this.id, 4);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public int FileConversionTimeout
        {
            set
            {
                Ipc.SetProperty(this.id, 7);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool WordpadImages
        {
            set
            {
                Ipc.SetProperty(this.id, 8);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public optOcr OcrOption
        {
            set
            {
                Ipc.SetProperty(this.id, 9);
                // Enum settings are sent as their underlying int, so the enum member values are
                // what cross the channel.
                Ipc.Send((int) value);
                Ipc.ExecuteRemote();
            }
        }

        public optBkmk ConvertBookmarks
        {
            set
            {
                Ipc.SetProperty(this.id, 10);
                Ipc.Send((int) value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ConnectHyphens
        {
            set
            {
                Ipc.SetProperty(this.id, 11);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool RemoveHiddenText
        {
            set
            {
                Ipc.SetProperty(this.id, 13);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public optConversionMethod ConversionMethod
        {
            set
            {
                Ipc.SetProperty(this.id, 14);
                Ipc.Send((int) value);
                Ipc.ExecuteRemote();
            }
        }

        public bool MergeParagraphs
        {
            set
            {
                Ipc.SetProperty(this.id, 15);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool MergeText
        {
            set
            {
                Ipc.SetProperty(this.id, 0x10);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ExtractText
        {
            set
            {
                Ipc.SetProperty(this.id, 0x11);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ExtractImages
        {
            set
            {
                Ipc.SetProperty(this.id, 0x12);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ExtractHyperlinks
        {
            set
            {
                Ipc.SetProperty(this.id, 0x13);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public optDocumentType DocumentType
        {
            set
            {
                Ipc.SetProperty(this.id, 20);
                Ipc.Send((int) value);
                Ipc.ExecuteRemote();
            }
        }

        public bool DetectHeader
        {
            set
            {
                Ipc.SetProperty(this.id, 0x15);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool AdjustSpacing
        {
            set
            {
                Ipc.SetProperty(this.id, 0x16);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ShrinkFonts
        {
            set
            {
                Ipc.SetProperty(this.id, 0x17);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool AdjustFontNames
        {
            set
            {
                Ipc.SetProperty(this.id, 0x18);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public int WordConversionTimeout
        {
            set
            {
                Ipc.SetProperty(this.id, 0x1a);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public optOutputDocumentFormat OutputDocumentFormat
        {
            set
            {
                Ipc.SetProperty(this.id, 0x1c);
                Ipc.Send((int) value);
                Ipc.ExecuteRemote();
            }
        }

        public bool MatchPDFLineBreaks
        {
            set
            {
                Ipc.SetProperty(this.id, 0x1f);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool ShrinkCharacterSpacingToPreventWrap
        {
            set
            {
                Ipc.SetProperty(this.id, 0x20);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        public bool Sandboxed
        {
            set
            {
                Ipc.SetProperty(this.id, 0x24);
                Ipc.Send(value);
                Ipc.ExecuteRemote();
            }
        }

        /// <summary>
        /// Creates the channel on first access and passes this instance, so the IPC object can
        /// refer back to it. Every later access returns the same channel until Dispose.
        /// </summary>
        private IPC Ipc
        {
            get
            {
                if (this.m_ipc == null)
                {
                    this.m_ipc = new IPC(this, this.LaunchTimeout, this.LoaderSettings);
                }
                return this.m_ipc;
            }
        }

        /// <summary>
        /// Clearing m_ipc makes a second Dispose a no-op. Any member used after disposal goes
        /// through Ipc again and starts a new channel.
        /// </summary>
        public void Dispose()
        {
            if (this.m_ipc != null)
            {
                this.m_ipc.Dispose();
                this.m_ipc = null;
            }
        }

        /// <summary>
        /// Invoked with the page number, page count and file name. When several handlers are
        /// subscribed, C# multicast invocation returns only the last handler's cnvResponse. With no
        /// subscriber the conversion is told to continue.
        /// </summary>
        internal cnvResponse FirePageStart(int PageNumber, int PageCount, string FileName)
        {
            if (this.onPageStart != null)
            {
                return this.onPageStart(PageNumber, PageCount, FileName);
            }
            return cnvResponse.CNV_CONTINUE;
        }

        /// <summary>
        /// Forwards the error code to subscribers and returns nothing; with no subscriber the call
        /// is silently dropped.
        /// </summary>
        internal void FireConversionFinished(int ErrCode)
        {
            if (this.onConversionFinished != null)
            {
                this.onConversionFinished(ErrCode);
            }
        }

        /// <summary>
        /// Sends the input path, output path, password and page bounds in that order after the
        /// header. Nothing is received back, so a caller learns the outcome only through
        /// OnConversionFinished, if at all.
        /// </summary>
        public void ConvertToWord(string InputFileName, string OutputFileName, string Password, int From, int To)
        {
            this.Ipc.CallMethod(this.id, 2);
            this.Ipc.Send(InputFileName);
            this.Ipc.Send(OutputFileName);
            this.Ipc.Send(Password);
            this.Ipc.Send(From);
            this.Ipc.Send(To);
            this.Ipc.ExecuteRemote();
        }

        public void ConvertToWord(string InputFileName, string OutputFileName, string Password, int From)
        {
            // Fills in -1 for the omitted upper page bound; the shorter overloads pass -1 for both
            // bounds.
            this.ConvertToWord(InputFileName, OutputFileName, Password, From, -1);
        }

        public void ConvertToWord(string InputFileName, string OutputFileName, string Password)
        {
            this.ConvertToWord(InputFileName, OutputFileName, Password, -1, -1);
        }

        public void ConvertToWord(string InputFileName, string OutputFileName)
        {
            // Without a password argument, string.Empty is sent rather than null.
            this.ConvertToWord(InputFileName, OutputFileName, string.Empty, -1, -1);
        }

        /// <summary>
        /// The only read in the class: it uses a GetProperty header with the file name and password
        /// as arguments. It then receives a single int after ExecuteRemote, so the receive must
        /// come after the execute.
        /// </summary>
        public int get_NumberOfPages(string InputFileName, string Password)
        {
            this.Ipc.GetProperty(this.id, 3);
            this.Ipc.Send(InputFileName);
            this.Ipc.Send(Password);
            this.Ipc.ExecuteRemote();
            // The out parameter is assigned by Receive; the initial 0 is what the caller would see
            // only if Receive left it unchanged.
            int num = 0;
            this.Ipc.Receive(out num);
            int num2 = num;
            return num2;
        }

        /// <summary>
        /// Same page-bound arguments as ConvertToWord but without an output path. The converted
        /// document comes back through Receive as a byte array instead of being written to a file.
        /// </summary>
        public byte[] ConvertToWord2(string InputFileName, string Password, int From, int To)
        {
            this.Ipc.CallMethod(this.id, 5);
            this.Ipc.Send(InputFileName);
            this.Ipc.Send(Password);
            this.Ipc.Send(From);
            this.Ipc.Send(To);
            this.Ipc.ExecuteRemote();
            byte[] buffer = null;
            this.Ipc.Receive(out buffer);
            return buffer;
        }

        public byte[] ConvertToWord2(string InputFileName, string Password, int From)
        {
            return this.ConvertToWord2(InputFileName, Password, From, -1);
        }

        public byte[] ConvertToWord2(string InputFileName, string Password)
        {
            return this.ConvertToWord2(InputFileName, Password, -1, -1);
        }

        public byte[] ConvertToWord2(string InputFileName)
        {
            return this.ConvertToWord2(InputFileName, string.Empty, -1, -1);
        }

        /// <summary>
        /// Sends the input document itself as bytes instead of a path, and receives the result as
        /// bytes, so neither side of this call names a file.
        /// </summary>
        public byte[] ConvertToWord3(byte[] InStream, string Password, int From, int To)
        {
            this.Ipc.CallMethod(this.id, 6);
            this.Ipc.Send(InStream);
            this.Ipc.Send(Password);
            this.Ipc.Send(From);
            this.Ipc.Send(To);
            this.Ipc.ExecuteRemote();
            byte[] buffer = null;
            this.Ipc.Receive(out buffer);
            return buffer;
        }

        public byte[] ConvertToWord3(byte[] InStream, string Password, int From)
        {
            return this.ConvertToWord3(InStream, Password, From, -1);
        }

        public byte[] ConvertToWord3(byte[] InStream, string Password)
        {
            return this.ConvertToWord3(InStream, Password, -1, -1);
        }

        public byte[] ConvertToWord3(byte[] InStream)
        {
            // Defaults match the other overload families: an empty password and -1 for both page
            // bounds.
            return this.ConvertToWord3(InStream, string.Empty, -1, -1);
        }

        /// <summary>
        /// Passes an arbitrary name/value pair through unchanged for options without a dedicated
        /// property; no checking happens on this side.
        /// </summary>
        public void SetAdvancedOption(string Name, string Value)
        {
            this.Ipc.CallMethod(this.id, 0x23);
            this.Ipc.Send(Name);
            this.Ipc.Send(Value);
            this.Ipc.ExecuteRemote();
        }

        /// <summary>
        /// Receives the single error code sent when a conversion ends.
        /// </summary>
        public delegate void OnConversionFinishedEventHandler(int ErrCode);

        /// <summary>
        /// The returned cnvResponse becomes FirePageStart's result; CNV_CONTINUE is the value used
        /// when nobody is subscribed.
        /// </summary>
        public delegate cnvResponse OnPageStartEventHandler(int PageNumber, int PageCount, string FileName);
    }
}
