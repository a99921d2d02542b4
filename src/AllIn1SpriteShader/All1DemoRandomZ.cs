/*
 * Once on start, shifts the object along its local Z axis by a random amount between
 * randomZRange's x and y.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{
    public class All1DemoRandomZ : MonoBehaviour
    {
        [SerializeField]
        private Vector2 randomZRange = Vector3.zero;
        public void Start()
        {
            transform.Translate(0, 0, Random.Range(randomZRange.x, randomZRange.y));
        }
    }
}
