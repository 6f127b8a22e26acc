/*
 * Stand-in for the framework's work item: a unit of work with its services (looked up in its
 * parent too), its items (built and disposed with it) and a state bag. Run calls OnRunStarted.
 */
namespace Torderel.Framework.WorkItemModel
{
    public class WorkItem : DisposableBase
    {
        public WorkItem()
        {
            Services = new ServiceCollection(this);
            Items = new ItemCollection(this);
            State = new State();
        }

        public ServiceCollection Services { get; }

        public ItemCollection Items { get; }

        public State State { get; }

        internal WorkItem Parent { get; set; }

        public void Run()
        {
            OnRunStarted();
        }

        protected virtual void OnRunStarted()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Items.DisposeAll();
            }

            base.Dispose(disposing);
        }
    }
}
