// Stand-in for Game Creator's property getters (GameCreator.Runtime.Common): each holds the value or object it is given.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameCreator.Runtime.Common
{
    public class PropertyGetInteger
    {
        private readonly double value;
        public PropertyGetInteger() { }
        public PropertyGetInteger(double value) { this.value = value; }
        /// <summary>
        /// Get ignores args and returns the value fixed at construction, whereas Game Creator
        /// resolves it through the property type chosen for it, which can read args.
        /// </summary>
        public double Get(Args args) => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public class PropertyGetDecimal
    {
        private readonly double value;
        public PropertyGetDecimal() { }
        public PropertyGetDecimal(double value) { this.value = value; }
        public double Get(Args args) => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public class PropertyGetGameObject
    {
        private readonly GameObject value;
        public PropertyGetGameObject() { }
        public PropertyGetGameObject(GameObject value) { this.value = value; }
        public GameObject Get(Args args) => value;
        public override string ToString() => value != null ? value.name : "(none)";
    }

    // Get returns a scene build index.
    public class PropertyGetScene
    {
        private readonly Func<int> getter;
        public PropertyGetScene() : this(0) { }
        public PropertyGetScene(int buildIndex) { getter = () => buildIndex; }
        private PropertyGetScene(Func<int> getter) { this.getter = getter; }
        public int Get(Args args) => getter();
        internal static PropertyGetScene FromGetter(Func<int> getter) => new PropertyGetScene(getter);
        public override string ToString() => getter().ToString();
    }

    public static class GetSceneActive
    {
        public static PropertyGetScene Create =>
            PropertyGetScene.FromGetter(() => SceneManager.GetActiveScene().buildIndex);
    }
}
