// Stand-in for Microsoft.Phone.Scheduler: scheduled actions kept by the phone across runs, and the agent base classes.
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        [JsonProperty]
        public string Name { get; private set; }
        public string Description { get; set; }
        public DateTime ExpirationTime { get; set; } = DateTime.Now.AddDays(14);
        /// <summary>
        /// Fixed at true here, as is IsScheduled below; the phone reports the action's real state.
        /// </summary>
        public bool IsEnabled { get { return true; } }
        public bool IsScheduled { get { return true; } }

        protected ScheduledAction(string name)
        {
            Name = name;
        }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name)
        {
        }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name)
        {
        }
    }

    public static class ScheduledActionService
    {
        public static void Add(ScheduledAction action)
        {
            if (!PhoneHost.GetFlag("backgroundagents", true))
                throw new InvalidOperationException("BNS Error: The action is disabled\r\n");
            if (Find(action.Name) != null)
                throw new InvalidOperationException("BNS Error: The action with the given name already exists");
            PhoneHost.State.Actions.Add(action);
            PhoneHost.SaveState();
            PhoneHost.Say("scheduled: " + action.GetType().Name + " \"" + action.Name + "\" " + action.Description);
        }

        public static ScheduledAction Find(string name)
        {
            return PhoneHost.State.Actions.FirstOrDefault(a => a.Name == name);
        }

        public static void Remove(string name)
        {
            if (Find(name) == null) throw new InvalidOperationException("BNS Error: The action does not exist");
            PhoneHost.State.Actions.RemoveAll(a => a.Name == name);
            PhoneHost.SaveState();
            PhoneHost.Say("unscheduled: \"" + name + "\"");
        }
    }

    public abstract class BackgroundAgent
    {
        internal bool Completed;

        protected void NotifyComplete()
        {
            Completed = true;
        }

        protected void Abort()
        {
            // Only marks the run finished here; on the phone Abort also takes the action off the
            // schedule until the app adds it again.
            Completed = true;
        }
    }

    public class ScheduledTaskAgent : BackgroundAgent
    {
        protected virtual void OnInvoke(ScheduledTask task)
        {
        }

        internal void Invoke(ScheduledTask task)
        {
            OnInvoke(task);
        }
    }
}
