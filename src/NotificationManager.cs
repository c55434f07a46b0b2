/*
 * Spawns notifications as children of this object, plays an alert sound, initializes each one and
 * tracks it in a list. It then raises OnNewNotification. Each notification calls
 * DestroyNotification on this manager when it expires or its condition holds, which drops it from
 * the list and destroys its object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class NotificationManager : Singleton<NotificationManager>
{
    [SerializeField] private GameObject NotifPrefab;
    List<NotificationController> InstanciedNotifs  = new List<NotificationController>();
    public UtilityClass.VoidEvent OnNewNotification;

    [Button]
    public NotificationController NewNotification(float length, Sprite symbol, UnityAction onNotifEnd = null,
        UnityAction onNotifClick = null,
        string compteur = "", string text = "", int colorStyle = 0, bool displayLittleBg = true, float progression = 0, Func<bool> conditionToDestroy = null)
    {
        // The prefab must carry a NotificationController on its root.
        var notif = Instantiate(NotifPrefab, transform).GetComponent<NotificationController>();
        RuntimeManager.PlayOneShot("event:/UI/HUD/Notification/Alert");
        notif.Initialize(length, symbol, onNotifEnd, onNotifClick, compteur, text, colorStyle, displayLittleBg, progression, conditionToDestroy);
        InstanciedNotifs.Add(notif);
        // Raised after Initialize, so listeners see a fully configured notification.
        OnNewNotification?.Invoke();
        return notif;
    }

    public void DestroyNotification(NotificationController notif)
    {
        Debug.Log("destroy notif");
        // Removed from the list before the null check, so a destroyed entry is still dropped.
        InstanciedNotifs.Remove(notif);
        if(notif != null)
            Destroy(notif.gameObject);   
    }
}
