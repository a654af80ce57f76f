namespace XBEliteWPF.Services
{
    /// <summary>
    /// Pairs a service reply with a flag that tells whether the pipe answered at all. Callers
    /// still check the reply's Header.Status.
    /// </summary>
    public class ServiceResponseWrapper<T>
    {
        public T ServiceResponse;
        public bool IsResponseValid;

        public ServiceResponseWrapper(T serviceResponse, bool isResponseValid)
        {
            ServiceResponse = serviceResponse;
            IsResponseValid = isResponseValid;
        }
    }
}
