/*
 * Destroys its GameObject on the first frame its particle system reports it is no longer alive.
 */
using UnityEngine;

namespace Assets.Main.src.app.components
{
    public class ParticleSystemAutoDestroy : MonoBehaviour {

        private ParticleSystem ps;
    
        public void Start () {
            ps = GetComponent<ParticleSystem>();
        }
    
        public void Update () {
            if(ps && !ps.IsAlive())
            {
                Destroy(gameObject);
            }
        }
    }
}
