/*
 * A gift carried by a balloon that is destroyed after 15 seconds. A bullet hitting the balloon
 * pops it and multiplies the gravity scale by ten so the gift drops. A bullet hitting the gift
 * destroys that bullet, shows the explosion and adds the gift's count to the shared gift total.
 */
using UnityEngine;

public class GiftObject : MonoBehaviour
{
    [SerializeField] private GameObject destroyBaloon;
    [SerializeField] private GameObject baloon;
    [SerializeField] private GameObject gift;
    [SerializeField] private GameObject explotionGo;
    [SerializeField] private UILabel countLabel;
    
    void OnEnable()
    {
        
    }

    private void Start()
    {
        baloon.GetComponent<GiftColiderAction>().OnCol = collider =>
        {
            if (collider.tag =="Bullet")
            {
                DestroyBaloon();
                GetComponent<Rigidbody2D>().gravityScale = GetComponent<Rigidbody2D>().gravityScale * 10f;
            }
        };


        gift.GetComponent<GiftColiderAction>().OnCol = collider => {
            if (collider.tag == "Bullet")
            {
                Destroy(collider.gameObject);
                DestroyGift();
                // The count is parsed back from the label written by Set, so Set must run before a
                // hit, or int.Parse throws on an unfilled label.
                GiftManager.Instance.giftCount += int.Parse(countLabel.text);
            }
        };

        Destroy(gameObject,15);

    }

    public void Set(int count)
    {
        countLabel.text = count.ToString();
    }

    public void DestroyBaloon()
    {
        NGUITools.SetActive(destroyBaloon,true);
        NGUITools.SetActive(baloon,false);
    }

    public void DestroyGift()
    {
        NGUITools.SetActive(gift,false);
        NGUITools.SetActive(explotionGo,true);
    }
}
