/*
 * Pairs a decoded service response with a flag telling whether it passed the caller's validity
 * checks.
 */
namespace XBEliteWPF.Services
{
    public class ServiceLicensingResponseWrapper<T>
    {
        public T ServiceResponse;
        public bool IsResponseValid;

        public ServiceLicensingResponseWrapper(T serviceResponse, bool isResponseValid)
        {
            ServiceResponse = serviceResponse;
            IsResponseValid = isResponseValid;
        }
    }
}
