/*
 * Shows a helper for an army gift and, when the helper is released, fires a short volley of
 * bullets. After the volley it either allows shooting again or shows the remaining-time indicator.
 */
using System.Collections;
using UnityEngine;

public class ArmyGiftObject : MonoBehaviour {
    [SerializeField]
    private HelperArmyGiftObject helper;

    [SerializeField]
    private BulletGift bulletGift;
    public void ShowHelper() {
        // Shooting is turned off when the helper is released, and AddBullets decides later whether
        // to turn it back on.
        helper.onRelease = () => {
            StartCoroutine(AddBullets());
            GiftManager.Instance.allowShoot = false;
        };
        NGUITools.SetActive(helper.gameObject, true);
    }

    private IEnumerator AddBullets() {
        for (int i = 0; i < 5; i++) {
            yield return new WaitForSeconds(0.1f);
            var bullet = NGUITools.AddChild(helper.gameObject, bulletGift.gameObject).GetComponent<BulletGift>();
            // Each bullet is created under the helper so it starts there. It is then moved under
            // this object's grandparent.
            bullet.transform.SetParent(transform.parent.parent);

        }

        yield return new WaitForSeconds(2f);
        // When GiftManager has no gifts left, shooting is turned back on. Otherwise the
        // remaining-time object is shown 2 s later.
        if (GiftManager.Instance.giftCount == 0) {
            GiftManager.Instance.allowShoot = true;
        } else {
            yield return new WaitForSeconds(2f);
            NGUITools.SetActive(GiftManager.Instance.RemainingTimeGo, true);
        }
    }
}
