/*
 * Gives static lookups, by exact GameObject name, of the army and particle prefabs set in the
 * Inspector. OnEnable copies the arrays into the statics, so an instance must have been enabled
 * before any lookup. An unknown name returns null.
 */
using UnityEngine;

public class Prefabs : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _particles;
    private static GameObject[] PARTICLES;
    [SerializeField]
    private GameObject[] armies;
    private static GameObject[] ARMIES;

    public static GameObject GetArmy(string armyName)
    {
        foreach (GameObject army in ARMIES)
        {
            if (army.name == armyName)
            {
                return army;
            }
        }
        return null;
    }

    public static GameObject GetParticle(string particleName)
    {
        foreach (GameObject particle in PARTICLES)
        {
            if (particle.name == particleName)
            {
                return particle;
            }
        }
        return null;
    }

    public void OnEnable()
    {
        ARMIES = armies;
        PARTICLES = _particles;
    }
}
