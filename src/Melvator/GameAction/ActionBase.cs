/*
 * Base for game actions. It holds the session context and a target object, declares Execute for
 * the client run, and has an overridable ExecuteLocal defaulting to Invalid.
 */
using Melvator.Context;
using Melvator.Response;

namespace Melvator.GameAction
{
    public abstract class ActionBase
    {
        protected ActionBase(BaseSessionContext context)
        {
            Context = context;
        }
        public BaseSessionContext Context { get; set; }

        public object GameObject { get; set; }

        public virtual ResponseBase ExecuteLocal() { return Types.ResultType.Invalid; }
        public abstract ResponseBase Execute();

    }
}
