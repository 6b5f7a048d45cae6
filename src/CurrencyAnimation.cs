/*
 * Animates a currency label from its shown value to a new one. StartAnimation reads the starting
 * value from the label and arms Update, which waits _delay seconds and then moves the number
 * linearly over addDelay seconds while the scale animation plays.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CurrencyAnimation : MonoBehaviour
{
    [SerializeField] private UILabel _currencyLabel;

    [SerializeField] private float _delay = 1;
    private float _addDelay = 0.1f;
    private int _newCurrency;
    private float _timer;
    private float _addDelayTimer;

    

    [SerializeField] private bool _startAnimation;
    [SerializeField] private Animator _animator;
    private Action _onEnd;
    private int _firstAmount;

    public void StartAnimation(float addDelay, int newCurrency, Action onEnd)
    {
        _onEnd = onEnd;
        _newCurrency = newCurrency;
        _addDelay = addDelay;
        _timer = 0;
        _addDelayTimer = 0;
        // The label must hold a plain integer at this point, or int.Parse throws.
        _firstAmount = int.Parse(_currencyLabel.text);

        _startAnimation = true;
    }

    private void Update()
    {
        if (_startAnimation)
        {
            _timer += Time.deltaTime;

            if (_timer >= _delay)
            {
                _addDelayTimer += Time.deltaTime;

                if (_addDelayTimer < _addDelay)
                {
                    _animator.SetBool("scale", true);
                    // For example, going from 100 to 200 with addDelay 0.5 shows 150 at 0.25
                    // seconds into the count. Flooring rounds each step down.
                    var amount = Mathf.FloorToInt(_firstAmount + _addDelayTimer / _addDelay * (_newCurrency - _firstAmount));
                    _currencyLabel.text = amount.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    // The end callback runs before the final text is written, and that text then
                    // lands exactly on the new value.
                    _animator.SetBool("scale", false);
                    _startAnimation = false;
                    _onEnd.Invoke();
                    _currencyLabel.text = _newCurrency.ToString();
                }
            }
        }
    }
}
