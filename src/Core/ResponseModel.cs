/*
 * Generic response envelope: numeric code, message text and a typed data payload.
 */
namespace SolmeRen.Core
{
    public class ResponseModel<T>
    {
        public int code { get; set; }

        public string msg { get; set; }

        public T data { get; set; }
	}
}
