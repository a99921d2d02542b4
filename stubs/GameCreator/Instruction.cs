// Stand-in for Game Creator's Instruction base class (GameCreator.Runtime.VisualScripting).
using System;
using System.Threading.Tasks;
using GameCreator.Runtime.Common;

namespace GameCreator.Runtime.VisualScripting
{
    [Serializable]
    public abstract class Instruction
    {
        public virtual string Title => GetType().Name;

        protected Task DefaultResult => Task.CompletedTask;

        protected abstract Task Run(Args args);

        // Runs the instruction as an instruction list would.
        public Task Schedule(Args args) => Run(args);

        public override string ToString() => Title;
    }
}
