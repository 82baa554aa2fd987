/*
 * Floating label for a resource gain or loss. Init writes the signed amount, then picks an icon
 * and colour for one of four resource types; other types keep the prefab's look. It pins the panel
 * to a world transform through GamePositionSync, starts the modifiers and schedules the GameObject
 * to be destroyed after autoDestroyDelay seconds.
 */
using UnityEngine;
using Cyrotor;

public class FIDSLootFeedbackPanel : GuiPanel
{
    [SerializeField]
    private AgePrimitiveLabel amountLabel;

    [SerializeField]
    private AgePrimitiveImage icon;

    [SerializeField]
    private Color foodColor;

    [SerializeField]
    private Color industryColor;

    [SerializeField]
    private Color dustColor;

    [SerializeField]
    private Color scienceColor;

    [SerializeField]
    private Texture2D foodTexture;

    [SerializeField]
    private Texture2D industryTexture;

    [SerializeField]
    private Texture2D dustTexture;

    [SerializeField]
    private Texture2D scienceTexture;

    [SerializeField]
    private AgeTransform modifiersTfm;

    [SerializeField]
    private float autoDestroyDelay;

    public void Init(float amount, StaticString fidsType, Transform gameTfm)
    {
        // Positive amounts get a plus sign, so 5 becomes "+5". Negative amounts already carry a
        // minus, and zero shows as "0".
        this.amountLabel.Text = (amount > 0f ? "+" : string.Empty) + amount.ToString();
        if (fidsType == SimulationProperties.Food)
        {
            this.icon.Image = foodTexture;
            this.amountLabel.TintColor = foodColor;
        }
        else if (fidsType == SimulationProperties.Industry)
        {
            this.icon.Image = industryTexture;
            this.amountLabel.TintColor = industryColor;
        }
        else if (fidsType == SimulationProperties.Dust)
        {
            this.icon.Image = dustTexture;
            this.amountLabel.TintColor = dustColor;
        }
        else if (fidsType == SimulationProperties.Science)
        {
            this.icon.Image = scienceTexture;
            this.amountLabel.TintColor = scienceColor;
        }

        // Requires a GamePositionSync on the same object, which then keeps the label over gameTfm
        // every frame.
        this.GetComponent<GamePositionSync>().GameEntityTfm = gameTfm;

        this.modifiersTfm.StartAllModifiers(true,false);
        Destroy(this.gameObject, autoDestroyDelay);



    }
}
