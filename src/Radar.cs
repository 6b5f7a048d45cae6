/*
 * Passes hits from its OnCol on to onHit when the hit object has a Bullet whose name is in
 * _bulletNames. The collider's hits are cleared after every hit, whether it matched or not.
 */
using UnityEngine;
using System;
using System.Linq;

public class Radar : MonoBehaviour {

    [SerializeField]
    private OnCol _col;
    [SerializeField]
    private string[] _bulletNames;

    public Action<Bullet> onHit;

    public string[] BulletNames
    {
        get
        {
            return _bulletNames;
        }

        set
        {
            _bulletNames = value;
        }
    }

    void Start () {
        _col.hitAction = (go,colName) =>
        {
            var bullet = go.GetComponent<Bullet>();
            if (bullet!=null &&_bulletNames.Contains(bullet.name))
            {
                onHit(bullet);
            }
            _col.RemoveAllCol();
        };
	}
}
