// Stand-in for the game server: runs one request as the client's own game action. The action class
// is the one whose [ActionInfo] names the request type; it is built with a context on the stored
// user and its properties are set from the request's parameters, read back the way
// URLLoader.Serialize writes them. Execute() then runs the same rule the client ran on its copy.
// When it answers RunOnServer, the server's rule for that request type (the *Rules classes) answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.GameAction;
using Melvator.GameEvent;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Newtonsoft.Json;
using UnityEngine;

namespace GameServer
{
    /// <summary>The server's answer to an action that only the server can decide.</summary>
    public delegate ResponseBase Rule(Call call);

    /// <summary>One request being answered: its action, built from the request, and the session it came in.</summary>
    public class Call
    {
        public Server Server { get; set; }
        public Session Session { get; set; }
        public ActionBase Action { get; set; }
        public BaseSessionContext Context { get; set; }
        public UserSchema User { get { return Context.User; } }
    }

    public class ActionRunner
    {
        readonly Server server;
        readonly Dictionary<RequestType, List<Type>> actions = new Dictionary<RequestType, List<Type>>();
        readonly Dictionary<RequestType, Rule> rules = new Dictionary<RequestType, Rule>();
        readonly CashHelper cash = new ServerCashHelper();
        readonly List<FieldInfo> events = typeof(GameEvent).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
            .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)).ToList();

        public ActionRunner(Server server)
        {
            this.server = server;
            foreach (var type in ActionTypes())
            {
                var info = Info(type);
                if (info == null)
                    continue;
                if (!actions.ContainsKey(info.RequestType))
                    actions[info.RequestType] = new List<Type>();
                actions[info.RequestType].Add(type);
            }
            // Each *Rules class of the stand-in registers its answers.
            foreach (var rulesType in typeof(ActionRunner).Assembly.GetTypes().Where(t => t.Name.EndsWith("Rules")))
            {
                var register = rulesType.GetMethod("Register", BindingFlags.Public | BindingFlags.Static);
                if (register != null)
                    register.Invoke(null, new object[] { rules });
            }
        }

        public ResponseBase Run(Session session, BatchedRequest request)
        {
            // The server's farm grid is made of the engine's objects, which a client's frames (the tests run one in this process) must not see half made.
            lock (StandIn.FrameLock)
                return RunAction(session, request);
        }

        ResponseBase RunAction(Session session, BatchedRequest request)
        {
            List<Type> types;
            if (!actions.TryGetValue(request.RequestType, out types))
                return ResultType.InvalidRoute;
            // Where two actions send the same request type, the one whose properties the parameters name.
            var keys = request.Paramaters == null ? new List<string>() : request.Paramaters.Keys.ToList();
            Type type = types.FirstOrDefault(t => keys.All(k => Properties(t).Any(p => Key(p) == k))) ?? types[0];
            bool anonymous = Info(type).IsAllowAnonymous();
            if (session == null && !anonymous)
                return ResultType.ChangedToken;
            // Between Login and FirstSync the session has no user yet.
            if (session != null && session.User == null && !anonymous && request.RequestType != RequestType.FirstSync)
                return ResultType.NotExistsUser;

            var context = new BaseSessionContext(session == null ? null : session.User);
            if (context.User != null)
                context.User.SessionContext = context;
            var call = new Call { Server = server, Session = session, Context = context, Action = Build(type, context, request.Paramaters) };

            // Cash moves on the server's copy while the action runs; the game's events, which only a client's
            // screens listen to (the tests run one in this process), are set aside meanwhile.
            var clientCash = CashHelper.GetHelper();
            CashHelper.Init(cash);
            var listeners = events.Select(f => f.GetValue(null)).ToList();
            events.ForEach(f => f.SetValue(null, null));
            try
            {
                ResponseBase response;
                using (new ServerFarm(context.User))
                    response = HelpRules.InsteadOfExecute.Contains(request.RequestType) ? ResultType.RunOnServer : call.Action.Execute();
                if (response.Result == ResultType.RunOnServer)
                {
                    Rule rule;
                    if (!rules.TryGetValue(request.RequestType, out rule))
                        return new ResponseServerException { Result = ResultType.ServerException, Message = "no server rule for " + request.RequestType };
                    response = rule(call);
                }
                if (context.FullSync && response.UserSchema == null)
                    response.UserSchema = context.User;
                return response;
            }
            finally
            {
                CashHelper.Init(clientCash);
                for (int i = 0; i < events.Count; i++)
                    events[i].SetValue(null, listeners[i]);
            }
        }

        static IEnumerable<Type> ActionTypes()
        {
            Type[] types;
            try
            {
                types = typeof(ActionBase).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => !t.IsAbstract && typeof(ActionBase).IsAssignableFrom(t));
        }

        /// <summary>The attribute the client sends the request type of: its first one, as BatchedURLLoader reads it.</summary>
        static ActionInfoAttribute Info(Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(ActionInfoAttribute), true);
            return attributes.Length == 0 ? null : (ActionInfoAttribute)attributes[0];
        }

        /// <summary>Builds the action as the client built it: context first, then its own properties from the parameters.</summary>
        public static ActionBase Build(Type type, BaseSessionContext context, Dictionary<string, string> parameters)
        {
            ActionBase action;
            var constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters()
                .Select((p, i) => i == 0 ? context : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
                .ToArray();
            try
            {
                action = (ActionBase)constructor.Invoke(arguments);
            }
            catch (TargetInvocationException)
            {
                // A constructor that reads its arguments: the properties set below carry them anyway.
                action = (ActionBase)FormatterServices.GetUninitializedObject(type);
                action.Context = context;
            }

            if (parameters == null)
                return action;
            foreach (var property in Properties(type))
            {
                string value;
                if (property.CanWrite && parameters.TryGetValue(Key(property), out value))
                    property.SetValue(action, Parse(value, property.PropertyType));
            }
            return action;
        }

        /// <summary>The properties URLLoader.Serialize sends, and the key it sends each under.</summary>
        static PropertyInfo[] Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }

        static string Key(PropertyInfo property)
        {
            return property.Name.Substring(0, 1).ToLower() + property.Name.Substring(1);
        }

        /// <summary>Reads a parameter back: ints and enums as numbers, strings as they are, the rest as JSON.</summary>
        static object Parse(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type == typeof(int))
                return int.Parse(value);
            if (type.IsEnum)
                return Enum.ToObject(type, int.Parse(value));
            return JsonConvert.DeserializeObject(value, type);
        }
    }
}
