/*
 * In Play mode, each press of A draws the next stored behaviour into the MiniMapDrawer on this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MiniMapTester : MonoBehaviour
{
    [Header("Assets")]
    public MiniMapTextureOptions miniMapOptions;

    IEnumerator<FunctionData> datas;
    RectTransform rectTransform;
    MiniMapDrawer drawer;

    private void Start()
    {
        datas = BehaviourMemory.GetFunctionList().GetEnumerator();
        rectTransform = GetComponent<RectTransform>();
        drawer = GetComponent<MiniMapDrawer>();
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            DrawNext();
        }
    }

    void DrawNext()
    {
        // Starts over after the last saved behaviour.
        if (!datas.MoveNext())
        {
            datas.Reset();
            datas.MoveNext();
        }

        var function = new CompiledFunction(datas.Current, string.Empty);
        drawer.Draw(
            function.functionName,
            (function.parameterSigniture.Length > 0) ? function.parameterSigniture[0] : string.Empty,
            new MiniMapTexture(new MiniMapData(function.FormattedFunctionLines), miniMapOptions, 0),
            rectTransform);
    }
}
