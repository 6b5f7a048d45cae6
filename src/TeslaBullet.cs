/*
 * Stretches a sprite each frame between two transforms: it sits at their midpoint with its own z
 * kept, turns along the start-to-end direction, and widens to 5.5 times their distance, so ends 2
 * units apart give width 11; disabling collapses the width to 0.
 */
using UnityEngine;

public class TeslaBullet : MonoBehaviour
{
    [SerializeField] private Transform startPos;
    [SerializeField] private Transform endPos;
    [SerializeField] private SpriteRenderer sprite;

    void OnDisable()
    {
        this.sprite.size = new Vector2(0, sprite.size.y);
    }

    void Update()
    {
        var endsSum = startPos.position + endPos.position;

        var distance = Vector3.Distance(startPos.position, endPos.position);

        transform.position = new Vector3(endsSum.x / 2, endsSum.y / 2, transform.position.z);
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Atan2(endPos.position.y - startPos.position.y,
            endPos.position.x - startPos.position.x) * Mathf.Rad2Deg);
        sprite.size = new Vector2(distance * 5.5f, sprite.size.y);
    }
}
