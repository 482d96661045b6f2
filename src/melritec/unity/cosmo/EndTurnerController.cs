/*
 * Drives a turn-change banner whose lifetime is set by its TweenPosition components. Awake finds
 * the first tween with a positive delay, records delay plus duration in dTime and hooks that
 * tween's finish. On finish the banner's parent GameObject is destroyed and the static OnDestroy
 * event fires once. The event is then cleared, so listeners must subscribe again for each banner.
 * SetText chooses the player or enemy sprite set, the language-specific turn sprite and the round
 * caption.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.UI.Components;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Tweening;
using melritec.unity.NGUI.Common;


namespace melritec.unity.cosmo
{
    public class EndTurnerController : MonoBehaviour
    {
        /// <summary>
        /// Static, so every banner shares one subscriber list; it is set to null after each firing.
        /// </summary>
        private static OnDestroyHandler onDestroy;

        // Класс OnDestroyHandler является делегатом, что обозначает, что при подписке на событие OnDestroy методы подписчика должны иметь такую же сигнатуру (кол-во и тип параметров и возвращаемое значение), 
        // как и метод в классе OnDestroyHandler
        public delegate void OnDestroyHandler();

        // Событие уничтожения объекта. 
        // Позволяет другим объектам подписаться и получить оповещение о том, что объект уничтожен.
        // add и remove представляют методы-аксессоры, которые предоставляют доступ к private-переменной OnDestroyHandler onDestroy.
        public static event OnDestroyHandler OnDestroy {
            // Lock-free update: read the current delegate, build the combined one, and publish it
            // only if no other thread replaced the field meanwhile, otherwise retry. The remove
            // accessor uses the same loop.
            add {
                OnDestroyHandler handler;

                do {
                    handler = onDestroy;
                    OnDestroyHandler newHandler = (OnDestroyHandler)Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<OnDestroyHandler>(ref onDestroy, newHandler, handler) == handler)
                        break;
                } while (true);
            }
            remove {
                OnDestroyHandler handler;

                do {
                    handler = onDestroy;
                    OnDestroyHandler newHandler = (OnDestroyHandler)Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<OnDestroyHandler>(ref onDestroy, newHandler, handler) == handler)
                        break;
                } while (true);
            }
        }

        /// <summary>
        /// Set in Awake to the time until the delayed tween ends, e.g. delay 1.5 and duration 0.5
        /// give 2 seconds. It keeps its serialized value when no tween has a positive delay.
        /// </summary>
        public float dTime;
        public UILabel Text;

        public UISprite Turn;
        public UISprite LeftBG;
        public UISprite RightBG;

        private void Awake()
        {
            TweenPosition[] comp = GetComponents<TweenPosition>();

            for (int i = 0; i < comp.Length; i++) {
                // Only the first tween with a positive delay gets the handler; the return skips
                // the rest.
                if (comp[i].delay > 0) {
                    dTime = comp[i].delay + comp[i].duration;
                    comp[i].onFinished += a => {
                        // Destroying the parent GameObject takes this banner down with it.
                        Destroy(transform.parent.gameObject);
                        if (onDestroy != null) {
                            onDestroy();
                            // Cleared after invoking, so each subscription is notified by at most
                            // one banner.
                            onDestroy = null;
                        }
                    };
                    return;
                }
            }
        }

        public void SetText(Faction faction)
        {
            if (faction == Faction.User) {
                LeftBG.spriteName = "background_left";
                RightBG.spriteName = "background_right";
                // The language suffix is the name of the Languages enum member for
                // CurrentLanguage, appended to "your_turn_".
                Turn.spriteName = "your_turn_" + ((LocalizationManager.Languages)LocalizationManager.CurrentLanguage).ToString();
            } else {
                LeftBG.spriteName = "background_left_red";
                RightBG.spriteName = "background_right_red";
                Turn.spriteName = "enemy_turn_" + ((LocalizationManager.Languages)LocalizationManager.CurrentLanguage).ToString();
            }

            // Resizes the sprite to the native size of the sprite name just assigned.
            Turn.MakePixelPerfect();
            // Arguments are swapped in the format, so the localized "Round" text comes first, then
            // a newline and the round number.
            Text.text = string.Format("{1}\n{0}", SceneManager.Instance.RoundId, LocalizationManager.GetText("Round"));
        }

        /// <summary>
        /// Same teardown as the handler hooked in Awake, with a UITweener parameter.
        /// </summary>
        private void Destroy(UITweener a)
        {
            Destroy(transform.parent.gameObject);
            if (onDestroy != null) {
                onDestroy();
                onDestroy = null;
            }
        }
    }
}
