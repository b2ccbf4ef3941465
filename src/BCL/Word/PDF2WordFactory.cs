using System.Threading;

namespace SolmeRen.BCL.Word
{
    internal static class PDF2WordFactory
    {
        private static int _lastId;

        /// <summary>
        /// An id for each PDF2Word instance
        /// </summary>
        public static int PDF2Word_create()
        {
            // Interlocked keeps ids unique across threads; the first id handed out is 1.
            return Interlocked.Increment(ref _lastId);
        }
    }
}
