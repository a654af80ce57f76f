// Stand-in for the maker's shared library (JalraLia.NET.Common): decides how an admin operation is
// run. This stand-in always runs it in process, through the operations class it is given; the
// elevated helper process and its pipe (named by the subclass) are not started.
using System;

namespace JalraLia.NET.Common.WCF
{
    public abstract class BaseAdminOperationsDecider<TInterface, TService> where TService : TInterface, new()
    {
        protected abstract string UacHelperApplicationName { get; }

        protected abstract string UacHelperApplicationMutex { get; }

        protected abstract string UacHelperPipeName { get; }

        private TService _service;

        protected TService Service => _service == null ? (_service = new TService()) : _service;

        /// <summary>
        /// Calls the interface method of that name, without arguments, and returns its int result.
        /// </summary>
        protected int DecideAndExecuteIntServiceOperation(string operationName)
        {
            var method = typeof(TInterface).GetMethod(operationName, Type.EmptyTypes);
            if (method == null)
            {
                throw new MissingMethodException(typeof(TInterface).Name, operationName);
            }
            return (int)method.Invoke(Service, null);
        }

        protected bool Ping()
        {
            return Service != null;
        }
    }
}
