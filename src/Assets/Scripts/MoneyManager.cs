/*
 * Animates money gains and losses: Add queues an amount, and Update moves a slice of it into
 * PlayerData.CurrentMoney each frame, redraws the label and syncs once the queue is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoneyManager : MonoBehaviour
{
    double _fullAmount;
    double _pendingAmount;

    void OnEnable() => GetComponentInChildren<Text>().text = PlayerInfo.PlayerData.CurrentMoney.ToString();

    void Update()
    {
        if (_pendingAmount == 0) return;
        else
        {
            // Step is a twentieth of the queued total, rounded up, and at least 1. E.g. Add(50)
            // moves 3 per frame: 16 frames make 48, and the clamp below leaves a last step of 2.
            var delta = Math.Sign(_pendingAmount) * Math.Max(1, Math.Ceiling(Math.Abs(_fullAmount) / 20));
            if (Math.Abs(delta) > Math.Abs(_pendingAmount)) delta = _pendingAmount;
            _pendingAmount -= delta;
            PlayerInfo.PlayerData.CurrentMoney += delta;
            GetComponentInChildren<Text>().text = PlayerInfo.PlayerData.CurrentMoney.ToString();

            if (_pendingAmount == 0)
            {
                _fullAmount = 0;
                SyncManager.Current().SyncCurrentData(true);
            }
        }
    }

    public static MoneyManager Current() => FindObjectOfType<MoneyManager>();

    public void Add(double amount)
    {
        _fullAmount += amount;
        _pendingAmount += amount;
    }
}
