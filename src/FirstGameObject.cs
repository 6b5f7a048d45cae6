/*
 * Fills one player card from a UserTinyData: name, trophies, rank and a red or blue model, plus a
 * marker that ShowIsFirst can reveal later.
 */
using UnityEngine;

public class FirstGameObject : MonoBehaviour
{
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _trophyLabel;
    [SerializeField] private UILabel _rankLabel;
    [SerializeField] private GameObject _firstGo;
    [SerializeField] private MeshRenderer _3dModel;
    [SerializeField] private Material _redMaterial;
    [SerializeField] private Material _blueMaterial;

    private bool _isFirst;

    public void Set(UserTinyData data)
    {
        _nameLabel.text = data.name;
        _trophyLabel.text = data.trophy.ToString();
        _nameLabel.color = data.color;

        // Both GameConstants.RedColor and Unity's pure red count as red; any other colour gets the
        // blue material.
        if (data.color == GameConstants.RedColor || data.color == Color.red)
            _3dModel.material = _redMaterial;
        else
            _3dModel.material = _blueMaterial;
        _rankLabel.text = Localization.Get(GameConstants.GetRank(data.trophy));
        _isFirst = data.isFirst;
    }

    public void ShowIsFirst()
    {
        // Only ever turns the marker on; a later Set with isFirst false does not hide it.
        if (_isFirst)
            NGUITools.SetActive(_firstGo, true);
    }
}
