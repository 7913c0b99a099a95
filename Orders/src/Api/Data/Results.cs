namespace Orders.Api.Data
{
    /// <summary>
    /// Plain reply of the calls that only report an outcome; a 400 reply carries the message shown
    /// to the user.
    /// </summary>
    public class ResultMessageData
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Client-side wrapper of a service result: Data on success, Message on a handled failure.
    /// </summary>
    public class ResultObjectData<T>
    {
        public T Data { get; set; }

        public string Message { get; set; }

        public static ResultObjectData<T> Ok(T data) => new ResultObjectData<T> { Data = data };

        public static ResultObjectData<T> Fail(string message) => new ResultObjectData<T> { Message = message };
    }

    /// <summary>
    /// Error body of the form {"error":{"message":"..."}}.
    /// </summary>
    public class ErrorBaseData
    {
        public ErrorData Error { get; set; }
    }

    public class ErrorData
    {
        public string Message { get; set; }
    }
}
