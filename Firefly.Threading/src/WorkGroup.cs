using System.Collections.Generic;
using Firefly.Threading.Collections;

namespace Firefly.Threading
{
    /// <summary>
    /// Internal data structure that is the basis for a task group running on the same thread.
    /// Each WorkGroup has a Worker that performs all tasks assigned to the WorkGroup 
    /// and has a TaskDeque object from which the Worker object acquires Tasks to complete.  
    /// </summary>
    internal sealed class WorkGroup
    {
        int id;
        TaskDeque tasks;
        Worker worker;

        /// <summary>ID of the WorkGroup</summary>
        public int ID { get { return id; } private set { id = value; } }
        /// <summary>Queue of tasks that belong in this WorkGroup</summary>
        public TaskDeque Tasks { get { return tasks; } private set { tasks = value; } }
        /// <summary>Worker responsible for performing the tasks in this WorkGroup's queue</summary>
        public Worker Worker { get { return worker; } set { worker = value; } }
        /// <summary>
        /// Creates a new WorkGroup with a  TaskDeque of capacity 10 and a new Worker
        /// </summary>
        /// <param name="id">ID of the new WorkGroup</param>
        public WorkGroup(int id)
        {
            // Each group owns a separate deque, created here with capacity 10.
            tasks = new TaskDeque(10);
            this.ID = id;
            // Every group starts with its own Worker, though the public setter allows it to be
            // replaced later.
            this.Worker = new Worker();
        }

        /// <summary>
        /// Retrieves a Task from the WorkGroup.
        /// If there are no Tasks left in the WorkGroup, the TaskManager will
        /// try to provide a new one.
        /// </summary>
        /// <returns>A Task to be executed</returns>
        internal Task GetTask()
        {
            // Pop signals an empty deque by returning null, and the fallback below depends on
            // that.
            Task task = Tasks.Pop();
            // The TaskManager is asked only when this group's own deque is empty, so local work is
            // always taken first.
            if (task == null) //No Tasks left, TaskManager will try to find a new one
                task = TaskManager.GetTask(this);
            return task;
        }

    }
}
