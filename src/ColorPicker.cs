/*
 * Swaps one material slot of a target renderer for a chosen material from a list.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public Renderer AffectedRendererObject;
    public int materialIdInRenderer;

    public Material[] materials;
    public Color[] colors;

    int _selectedColor;
    public int selectedColor {
        get {
            return _selectedColor;
        }
    }

    public Color[] GetColorList()
    {
        return colors;
    }

    public void SetMaterial(int MatId)
    {
        _selectedColor = MatId;
        // The raw id is stored before clamping, so with 3 materials SetMaterial(7) applies
        // materials[2] but selectedColor reads 7.
        MatId = Mathf.Clamp(MatId, 0, materials.Length-1);
        Material[] temp = AffectedRendererObject.materials;
        temp[materialIdInRenderer] = materials[MatId];
        AffectedRendererObject.materials = temp;
    }
}
