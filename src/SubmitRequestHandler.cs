/*
 * Implements the request service by forwarding each call to an InvocationHandler from
 * ServiceBootstrap. The handler is given the bootstrap resource stream and a key string. Arguments
 * travel in an object array, and by-reference state is copied back from that array in a finally
 * block, so the caller sees the handler's changes even when it throws. The nested
 * IAsyncStateMachine struct carries the request parameters as fields and routes its MoveNext the
 * same way.
 */
using FluentResults;
using valtara.Business;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

internal sealed class SubmitRequestHandler : IRequestService
{
    private IUserProfileService profileService;

    /// <summary>
    /// The field starts null and takes whatever the handler writes back into the argument array.
    /// </summary>
    public SubmitRequestHandler()
    {
        InitializeProfileService(ref profileService);
    }

    public Task<Result<Object>> SendRequest(String identifier, int limit, String filter, String sortOrder, String cursor)
    {
        // The array holds this first, then the five parameters in order. If the handler returns
        // some other type, the as cast yields null.
        return ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "MG-f@8OuML", new object[] { this, identifier, limit, filter, sortOrder, cursor }) as Task<Result<Object>>;
    }

    private static void InitializeProfileService(ref IUserProfileService service)
    {
        InvocationHandler handler = ServiceBootstrap.CreateService();
        object[] args = new object[] { service };
        try
        {
            handler.iss(ServiceBootstrap.GetResourceStream(), "dS*G38OuM9", args);
        }
        finally
        {
            // Because this runs in finally, the field is updated from args[0] whether or not iss
            // throws. A non-null value of another type throws InvalidCastException.
            service = (IUserProfileService)args[0];
        }
    }

    /// <summary>
    /// Passes the struct by reference to its builder, which calls MoveNext to begin the work.
    /// </summary>
    private static void StartStateMachine(ref SubmitStateMachine machine)
    {
        machine.Builder.Start<SubmitStateMachine>(ref machine);
    }

    private struct SubmitStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder<Result<object>> Builder;
        public SubmitRequestHandler Owner;
        public string identifier;
        public int limit;
        public string filter;
        public string sortOrder;
        public string cursor;
        private TaskAwaiter<Result<object>> pendingAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            // The struct is boxed into the array, so the handler works on a copy. Assigning that
            // copy back to this in finally carries the changes to state, builder and awaiter into
            // the running machine.
            object[] args = new object[] { this };
            InvocationHandler handler = ServiceBootstrap.CreateService();
            Stream resource = ServiceBootstrap.GetResourceStream();
            try
            {
                handler.iss(resource, "#>S&i8OuM/", args);
            }
            finally
            {
                this = (SubmitStateMachine)args[0];
            }
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Registers the machine with its builder so that MoveNext runs again when the awaited task
        /// completes.
        /// </summary>
        private static void AwaitOnCompleted(ref TaskAwaiter<Result<object>> awaiter, ref SubmitStateMachine machine)
        {
            machine.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<Result<object>>, SubmitStateMachine>(ref awaiter, ref machine);
        }
    }
}
