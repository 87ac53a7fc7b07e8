// Stand-in for the TreeSharpPlus behaviour-tree library: the nodes that src/ builds its trees from,
// written from their callers. A node is ticked by its parent and returns a RunStatus; a parent that
// stops a running child resets it.
using System;
using System.Linq;
using UnityEngine;

namespace TreeSharpPlus
{
    public abstract class Node
    {
        bool running;

        public RunStatus Tick()
        {
            if (!running) { running = true; Begin(); }
            RunStatus status = Execute();
            if (status != RunStatus.Running) running = false;
            return status;
        }

        /// <summary>Resets the node, stopping whatever child of it still runs.</summary>
        public virtual void Stop() { running = false; }

        protected virtual void Begin() { }
        protected abstract RunStatus Execute();
    }

    /// <summary>Children in turn; fails at the first failure.</summary>
    public class Sequence : Node
    {
        protected readonly Node[] children;
        protected int current;
        public Sequence(params Node[] children) { this.children = children; }
        protected virtual RunStatus Ends => RunStatus.Failure;

        protected override void Begin() { current = 0; }

        protected override RunStatus Execute()
        {
            for (; current < children.Length; current++)
            {
                RunStatus s = children[current].Tick();
                if (s == RunStatus.Running) return s;
                if (s == Ends) return s;
            }
            return Ends == RunStatus.Failure ? RunStatus.Success : RunStatus.Failure;
        }

        public override void Stop()
        {
            if (current < children.Length) children[current].Stop();
            current = 0;
            base.Stop();
        }
    }

    /// <summary>Children in turn; succeeds at the first success.</summary>
    public class Selector : Sequence
    {
        public Selector(params Node[] children) : base(children) { }
        protected override RunStatus Ends => RunStatus.Success;
    }

    /// <summary>Ticks every child each time; fails and stops the others as soon as one fails, succeeds when all have.</summary>
    public class SequenceParallel : Node
    {
        readonly Node[] children;
        bool[] done;
        public SequenceParallel(params Node[] children) { this.children = children; }

        protected override void Begin() { done = new bool[children.Length]; }

        protected override RunStatus Execute()
        {
            for (int i = 0; i < children.Length; i++)
            {
                if (done[i]) continue;
                RunStatus s = children[i].Tick();
                if (s == RunStatus.Failure) { StopChildren(); return s; }
                done[i] = s == RunStatus.Success;
            }
            return done.All(d => d) ? RunStatus.Success : RunStatus.Running;
        }

        void StopChildren()
        {
            for (int i = 0; i < children.Length; i++) if (!done[i]) children[i].Stop();
        }

        public override void Stop()
        {
            if (done != null) StopChildren();
            base.Stop();
        }
    }

    public abstract class Decorator : Node
    {
        protected readonly Node child;
        protected Decorator(Node child) { this.child = child; }
        public override void Stop() { child.Stop(); base.Stop(); }
    }

    /// <summary>Runs its child again after each success; fails when it fails.</summary>
    public class DecoratorLoop : Decorator
    {
        public DecoratorLoop(Node child) : base(child) { }
        protected override RunStatus Execute() => child.Tick() == RunStatus.Failure ? RunStatus.Failure : RunStatus.Running;
    }

    /// <summary>Returns the given status once its child ends.</summary>
    public class DecoratorForceStatus : Decorator
    {
        readonly RunStatus status;
        public DecoratorForceStatus(RunStatus status, Node child) : base(child) { this.status = status; }
        protected override RunStatus Execute() => child.Tick() == RunStatus.Running ? RunStatus.Running : status;
    }

    /// <summary>Running until its milliseconds of game time have passed.</summary>
    public class LeafWait : Node
    {
        readonly Val<long> milliseconds;
        float until;
        public LeafWait(long milliseconds) : this(Val.V(() => milliseconds)) { }
        public LeafWait(Val<long> milliseconds) { this.milliseconds = milliseconds; }
        protected override void Begin() { until = Time.time + milliseconds.Value / 1000f; }
        protected override RunStatus Execute() => Time.time >= until ? RunStatus.Success : RunStatus.Running;
    }

    /// <summary>Returns its function's status; an action succeeds.</summary>
    public class LeafInvoke : Node
    {
        readonly Func<RunStatus> function;
        public LeafInvoke(Func<RunStatus> function) { this.function = function; }
        public LeafInvoke(Action action) : this(() => { action(); return RunStatus.Success; }) { }
        protected override RunStatus Execute() => function();
    }

    /// <summary>Success while its condition holds, else Failure.</summary>
    public class LeafAssert : Node
    {
        readonly Func<bool> condition;
        public LeafAssert(Func<bool> condition) { this.condition = condition; }
        protected override RunStatus Execute() => condition() ? RunStatus.Success : RunStatus.Failure;
    }

    /// <summary>A value read each time a node runs.</summary>
    public class Val<T>
    {
        readonly Func<T> read;
        public Val(Func<T> read) { this.read = read; }
        public T Value => read();
    }

    public static class Val
    {
        public static Val<T> V<T>(Func<T> read) => new Val<T>(read);
    }
}
