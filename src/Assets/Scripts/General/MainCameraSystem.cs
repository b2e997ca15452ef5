/*
 * Gives static access to the main camera and the guild boss camera, each cached on first use and
 * looked up again whenever the cached value is null. The main camera comes from Camera.main, and
 * the guild boss camera is found by GameObject name. Viewport corners (0,0) and (1,1) convert to
 * world-space bounds for each camera.
 */
using UnityEngine;

public static class MainCameraSystem
{
    public enum CAMERA_TYPE
    {
        Main,
        GuildBoss
    }

    private const string GUILD_BOSS_CAMERA_NAME = "GuildBossCamera";

    private static Camera m_mainCamera;
    private static Camera m_guildBossCamera;

    // The camera the game shows now; StageManager switches it for the guild boss fight
    public static CAMERA_TYPE CurrCamType { get; set; }

    /// <summary>
    /// A destroyed Unity camera compares equal to null, so after a scene change the next read
    /// fetches Camera.main again.
    /// </summary>
    public static Camera MainCamera
    {
        get
        {
            if (m_mainCamera == null)
            {
                m_mainCamera = Camera.main;
            }

            return m_mainCamera;
        }
    }

    public static Camera GuildBossCamera
    {
        get
        {
            if (m_guildBossCamera == null)
            {
                // If no object has that name the result stays null, and the lookup repeats on the
                // next read.
                GameObject cameraObj = GameObject.Find(GUILD_BOSS_CAMERA_NAME);
                if (cameraObj != null)
                {
                    m_guildBossCamera = cameraObj.GetComponent<Camera>();
                }
            }

            return m_guildBossCamera;
        }
    }

    public static Vector3 MainCamMinPoint
    {
        get { return MainCamera.ViewportToWorldPoint(Vector3.zero); }
    }

    public static Vector3 MainCamMaxPoint
    {
        get { return MainCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)); }
    }

    public static Vector3 GuildBossCameraMinPoint
    {
        get { return GuildBossCamera.ViewportToWorldPoint(Vector3.zero); }
    }

    public static Vector3 GuildBossCameraMaxPoint
    {
        get { return GuildBossCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)); }
    }

    // Screen pixels in one world unit
    public static float PixelPerMeter
    {
        // For example, a pixel height of 1080 and an orthographic size of 5 give 1080 / 10 = 108
        // pixels per unit.
        get { return MainCamera.pixelHeight / (MainCamera.orthographicSize * 2f); }
    }

    /// <summary>
    /// Keeps the camera's x and y and substitutes the given z.
    /// </summary>
    public static Vector3 MainCameraPos(float z)
    {
        Vector3 pos = MainCamera.transform.position;
        return new Vector3(pos.x, pos.y, z);
    }

    public static void SetActiveMainCam(bool active)
    {
        MainCamera.enabled = active;
    }
}
