/*
 * Shows an unlock screen for a newly unlocked map and its bus, rendered off-screen into a
 * RenderTexture. Awake builds a rig with a camera that draws only one layer with a transparent
 * clear, plus a tilted holder. On each enable the rig is shown, the holder is emptied and refilled
 * from Resources, and the texts are set. Update sways the map back and forth while shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneUnlocker : CMenu
{
    [SerializeField]
    Text Name,Description;

    [SerializeField]
    float Angle;
    [SerializeField]
    float deltaAngle;
    [SerializeField]
    float moveAngleSpeed;

    float moveTime;


    GameObject vhc;

    GameObject rtUnlock;
    GameObject goItem;
    [Layer]
    [Header("RT Properties")]
    [SerializeField]
    int renderedLayer;
    [SerializeField]
    RenderTexture targetTexture;
    [SerializeField]
    float cameraDistance;
    [SerializeField]
    float viewingAngle;

    Transform rotatedSelection;

    protected override void Awake()
    {
        base.Awake();
        rtUnlock=new GameObject("rtSceneUnlock");

        GameObject cameraGo=new GameObject("RTCamera");
        Camera cam=cameraGo.AddComponent<Camera>();
        cameraGo.transform.parent=rtUnlock.transform;

        cam.clearFlags=CameraClearFlags.SolidColor;
        cam.backgroundColor=new Color(0, 0, 0, 0);
        cam.targetTexture=targetTexture;
        cam.cullingMask=1<<renderedLayer;
        // The camera sits cameraDistance back along -Z from the origin, where the holder is
        // placed.
        cameraGo.transform.position=new Vector3(0, 0, -cameraDistance);

        var bend = cameraGo.AddComponent<Bend>();
        bend.Off=true;

        goItem=new GameObject("Wined Vehicle and Map");
        goItem.transform.parent=rtUnlock.transform;
        goItem.transform.rotation=Quaternion.AngleAxis(viewingAngle, Vector3.right);
    }

    void CreateWinedCarAndMap()
    {
        if (goItem==null)
        {
            return;
        }

        Transform _goItem=goItem.transform;

        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop.
        for (int i=0; i<_goItem.childCount; i++)
        {
            Destroy(_goItem.GetChild(i).gameObject);
        }
        // This reads RandomScene, which this method sets to null at the end.
        GameObject map = Instantiate(Resources.Load(GameSettings.Instance.RandomScene.Preview)) as GameObject;
        map.transform.parent=goItem.transform;
        map.transform.localPosition=Vector3.zero;
        map.transform.localRotation=Quaternion.AngleAxis(Angle, Vector3.up);
        rotatedSelection=map.transform;

        Name.text=GameSettings.Instance.RandomScene.Name+" Unlocked";

        Transform spot = map.transform.FindChild("spot");

        // The bus is placed only if the preview has a child named "spot". It sits at that child's
        // origin with unit scale.
        if (spot)
        {
            int index=GameSettings.Instance.SelectedBus;

            GameObject go = Instantiate(Resources.Load(GameSettings.Instance.GetBus(GameSettings.Instance.RandomScene.unlockedBus).MenuPrefabPath)) as GameObject;

            go.transform.parent=spot;
            go.transform.localScale=Vector3.one;
            go.transform.localPosition=Vector3.zero;
            go.transform.localRotation=Quaternion.identity;
        }
        Description.text="Unlocked bus: "+GameSettings.Instance.GetBus(GameSettings.Instance.RandomScene.unlockedBus).VehicleName;

        // The layer is set on every descendant, so the camera's culling mask picks up every part
        // of the map and bus.
        MoveToLayer(goItem.transform, renderedLayer);

        GameSettings.Instance.RandomScene=null;
    }

    private void Update()
    {
        if (rotatedSelection)
        {
            // moveTime wraps at 2π to keep the sine input small. The angle swings between Angle -
            // deltaAngle and Angle + deltaAngle. For example, Angle 30 and deltaAngle 10 give 20
            // to 40 degrees.
            moveTime+=Time.deltaTime*moveAngleSpeed;
            if (moveTime>Mathf.PI*2)
            {
                moveTime-=Mathf.PI*2;
            }
            float currAngle=Mathf.Sin(moveTime)*deltaAngle+Angle;
            rotatedSelection.localRotation=Quaternion.AngleAxis(currAngle, Vector3.up);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }
    void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer=layer;
        foreach (Transform child in root)
        {
            MoveToLayer(child, layer);
        }
    }
    void OnEnable()
    {
        if (rtUnlock!=null)
        {
            rtUnlock.SetActive(true);
            CreateWinedCarAndMap();
        }
    }

    void OnDisable()
    {
        if (rtUnlock)
        {
            rtUnlock.SetActive(false);
        }
    }
}
