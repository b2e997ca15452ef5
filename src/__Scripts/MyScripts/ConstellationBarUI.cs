/*
 * Shows one constellation buff row. Init stores the buff type and refreshes, and RefreshBarUI
 * picks the description colour and label for that type.
 */
using UnityEngine;

public class ConstellationBarUI : MonoBehaviour
{
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh valueText;

    /// <summary>
    /// Set only by Init; until then it holds the enum's default value.
    /// </summary>
    private ConstellationUI.ConstellationBuffType _buffType;


    /// <summary>
    /// Colours come from the inspector, one per buff type.
    /// </summary>
    [Header("Text Color")]
    public Color allFlareColor;
    public Color burstColor;
    public Color chargeColor;
    public Color fpsColor;

    public void Init(ConstellationUI.ConstellationBuffType bType)
    {
        this._buffType = bType;
        RefreshBarUI();
    }

    public void RefreshBarUI()
    {
        string _decsTxt = string.Empty;
        string _valueTxt = string.Empty;

        // Each of the four listed types shows the fixed value "-%". Any other value leaves both
        // texts empty and the description colour unchanged.
        switch(_buffType)
        {
            case ConstellationUI.ConstellationBuffType.ALL_FLARE:
                descriptionText.color = allFlareColor;
                _decsTxt = "All Flare";
                _valueTxt = "-%";
                break;
            case ConstellationUI.ConstellationBuffType.BURST:
                descriptionText.color = burstColor;
                _decsTxt = "Burst";
                _valueTxt = "-%";
                break;
            case ConstellationUI.ConstellationBuffType.CHARGE:
                descriptionText.color = chargeColor;
                _decsTxt = "Charge";
                _valueTxt = "-%";
                break;
            case ConstellationUI.ConstellationBuffType.FPS:
                descriptionText.color = fpsColor;
                _decsTxt = "FPS";
                _valueTxt = "-%";
                break;
        }

        descriptionText.text = _decsTxt;
        valueText.text = _valueTxt;
    }

}
