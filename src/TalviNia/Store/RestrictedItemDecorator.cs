/*
 * Shows whether a purchase item is restricted. When Decorate finds an item whose restriction has a
 * period and a nonzero purchase cap, it shows and tints the timer banner and resets the state to
 * INIT; otherwise it clears the timer labels and disables itself. Each Update then asks the item
 * whether purchasing is restricted. Only when that answer differs from the last applied state does
 * it either grey out every child widget and disable the buttons, or restore the saved colors and
 * re-enable them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalviNia.Tags;
using UnityEngine;

namespace TalviNia.Store
{
    public sealed partial class RestrictedItemDecorator : UIDecorator
    {


        [RagTag("Active Timer")]
        UILabel activeTimer;

        [RagTag("Active Timer State Label")]
        UILabel activeTimerStateLabel;

        [RagTag("Timer Banner")]
        UITexture timerBanner;

        [RagTag("Timer Banner Label")]
        UILabel timerBannerLabel;

        [RagTag("Buy Button")]
        UIButton buyButton;

        [RagTag("Background Button")]
        UIButton buyButtonBackground;

        [RagTag("More Info Button")]
        UIButton moreInfoButton;

        public Shader desaturatedShader;

        /// <summary>
        /// Holds each widget's original color, captured when the widget is greyed and read back
        /// when it turns colored again.
        /// </summary>
        Dictionary<UIWidget, Color> widgetColors = new Dictionary<UIWidget, Color>();
        /// <summary>
        /// Kept across Decorate calls, so metadata without the item key reuses the previous item.
        /// </summary>
        PurchaseItem _purchaseItem = null;

		public override void Decorate(Dictionary<string, object> metaData)
        {
            if (metaData.ContainsKey(PurchaseItem.MetaKey.PURCHASE_ITEM))
                _purchaseItem = (PurchaseItem)metaData[PurchaseItem.MetaKey.PURCHASE_ITEM];
            
            if (_purchaseItem == null || _purchaseItem.purchaseRestriction == null ||
                string.IsNullOrEmpty(_purchaseItem.purchaseRestriction.RestrictionPeriod) ||
                _purchaseItem.purchaseRestriction.MaxPurchasesPerPeriod == 0)
            {
                if (timerBanner != null)
                    timerBanner.gameObject.SetActive(false);

                if (activeTimer != null)
                    activeTimer.text = string.Empty;

                if (activeTimerStateLabel != null)
                    activeTimerStateLabel.text = string.Empty;

                if (timerBannerLabel != null)
                    timerBannerLabel.text = string.Empty;

                // A disabled component no longer gets Update calls from Unity, so no restriction
                // tinting happens.
                enabled = false;
                return;
            }

            if (timerBanner != null)
            {
                timerBanner.gameObject.SetActive(true);
                timerBanner.onRender = OnRenderCallBackColor;
                if (metaData.ContainsKey(PurchaseItem.MetaKey.RIBBON_COLOR))
                {
                    // The ribbon color arrives as a hex string. For "#FF8800" the hash is stripped
                    // and hexValue is 0xFF8800, giving R 255, G 136 and B 0, with alpha always
                    // forced to 255.
                    string tmp = (metaData[PurchaseItem.MetaKey.RIBBON_COLOR] as string).Replace("#", "");
                    int hexValue = Int32.Parse(tmp, NumberStyles.HexNumber);

                    byte R = (byte)((hexValue >> 16) & 0xFF);
                    byte G = (byte)((hexValue >> 8) & 0xFF);
                    byte B = (byte)((hexValue) & 0xFF);
                    timerBanner.color = new Color32(R, G, B, 0xFF);
                }
            }
            // INIT matches neither applied state, so the next Update applies one of them whatever
            // was shown before.
            _state = state.INIT;
        }

        void Update()
        {
            if (_purchaseItem == null || _purchaseItem.purchaseRestriction == null)
                return;

            if (_purchaseItem.PurchaseIsRestricted())
            {
                // Converting only on a state change keeps greyscale from running every frame,
                // which would also overwrite the saved colors with grey ones.
                if (_state != state.RESTRICTED)
                {
                    SetButtonsState(false, false);
                    SetRestricted();
                    _state = state.RESTRICTED;
                }
            }
            else
            {
                if (_state != state.UNRESTRICTED)
                {
                    SetButtonsState(true, true);
                    SetUnrestricted();
                    _state = state.UNRESTRICTED;
                }
            }
                
        }

        void ConvertToGreyscale(UIWidget widget)
        {
            // Saved before greying so ConvertToColor can restore it; the widget's alpha is kept
            // unchanged.
            widgetColors[widget] = widget.color;
            float currentAlpha = widget.alpha;
            float gray = widget.color.grayscale;
            widget.color = new Color(gray, gray, gray, currentAlpha);
            if (widget is UITexture)
            {
                // Textures also get the desaturating shader and a render callback that writes 0 to
                // the grayscale property on each render.
                widget.shader = desaturatedShader;
                widget.MarkAsChanged();
                widget.onRender = OnRenderCallbackGreyscale;
            }
        }

        void ConvertToColor(UIWidget widget)
        {
            // Widgets that were never greyed have no saved color and keep their current one.
            if (widgetColors.ContainsKey(widget))
                widget.color = widgetColors[widget];

            if (widget is UITexture)
            {
                // The shader stays the desaturating one; only the callback switches, writing 1
                // instead of 0.
                widget.shader = desaturatedShader;
                widget.MarkAsChanged();
                widget.onRender = OnRenderCallBackColor;
            }
           
        }

        void OnRenderCallbackGreyscale(Material textureMaterial)
        {
            textureMaterial.SetFloat(_GrayscaleShaderPropertyName, 0f);
        }

        void OnRenderCallBackColor(Material textureMaterial)
        {
            textureMaterial.SetFloat(_GrayscaleShaderPropertyName, 1f);
        }

        void SetRestricted()
        {
            // Unity includes this object's own widgets and, by default, only active children, so
            // inactive widgets are left unchanged.
            UIWidget[] widgetsToConvert = this.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgetsToConvert)
            {
                ConvertToGreyscale(widget);
            }
        }

        void SetUnrestricted()
        {
            UIWidget[] widgetsToConvert = this.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgetsToConvert)
            {
                ConvertToColor(widget);
            }
        }

        /// <summary>
        /// Toggles only the button components; the buttons stay visible.
        /// </summary>
        void SetButtonsState(bool purchaseButtonState, bool moreInfoButtonState)
        {
            if (buyButton != null)
                buyButton.enabled = purchaseButtonState;
            if (buyButtonBackground != null)
                buyButtonBackground.enabled = purchaseButtonState;
            if (moreInfoButton != null)
                moreInfoButton.enabled = moreInfoButtonState;
        }
    }
}
