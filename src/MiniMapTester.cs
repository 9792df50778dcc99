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
        // Walks the saved function list, one entry at a time.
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
    }
}
