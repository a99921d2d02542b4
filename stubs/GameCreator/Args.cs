// Stand-in for Game Creator's Args (GameCreator.Runtime.Common): the self and target objects an instruction runs with.
using UnityEngine;

namespace GameCreator.Runtime.Common
{
    public class Args
    {
        public GameObject Self { get; }
        public GameObject Target { get; }

        public Args(GameObject target) : this(target, target) { }
        public Args(GameObject self, GameObject target) { Self = self; Target = target; }
    }
}
