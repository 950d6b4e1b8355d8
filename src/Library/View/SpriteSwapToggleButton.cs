/*
 * Makes a Unity Button act as a two-state toggle. Each click flips the flag through the IsChecked
 * setter, which swaps the Image sprite and then raises OnCheckChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Button))]
public class SpriteSwapToggleButton : MonoBehaviour
{
    [SerializeField] private Sprite _checkedSprite;
    [SerializeField] private Sprite _uncheckedSprite;

    private bool _isChecked;

    public delegate void CheckChangedHandler(bool isChecked);

    public event CheckChangedHandler OnCheckChanged;

    // ReSharper disable once UnusedMember.Local
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => IsChecked = !_isChecked);
    }

    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            _isChecked = value;
            // The sprite is updated before subscribers are notified, so handlers already see the
            // new image. Assigning the current value still notifies them.
            UpdateState();
            if (OnCheckChanged != null)
                OnCheckChanged(_isChecked);
        }
    }

    private void UpdateState()
    {
        GetComponent<Image>().sprite = _isChecked ? _checkedSprite : _uncheckedSprite;
    }
}
}
