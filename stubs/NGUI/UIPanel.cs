// Stand-in for NGUI 2.x UIPanel: the component that batches and clips the widgets under it; nothing to draw here.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
