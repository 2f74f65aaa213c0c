/*
 * Sets up the world background. On Start each assigned renderer's material gets the configured
 * render queue, and the component subscribes to lazy-load events. The tile, particle effect and
 * texture loops are hidden when loading starts and shown again when it ends. The handlers are
 * removed in OnDestroy.
 */
using UnityEngine;

using Melvator.GameEvent;
using Melvator.UI;

public class WorldBackground : MonoBehaviour
{
    public Renderer world_01;
    public Renderer world_01_1;
    public Renderer world_grass_01;
    public Renderer world_Tile;

    public GameObject ParticleEffect;
    public GameObject TextureLoops;

    /// <summary>
    /// Assigned to each background material's renderQueue; Unity draws lower queues earlier.
    /// </summary>
    public int BackGroundRenderQueue = 1500;

    void Start()
    {
        // Accessing .material gives each renderer its own material instance, so other users of a
        // shared material keep their queue.
        if (world_01 != null)
        {
            world_01.material.renderQueue = BackGroundRenderQueue;
        }
        if (world_01_1 != null)
        {
            world_01_1.material.renderQueue = BackGroundRenderQueue;
        }
        if (world_grass_01 != null)
        {
            world_grass_01.material.renderQueue  = BackGroundRenderQueue;
        }
        if (world_Tile != null)
        {
            world_Tile.material.renderQueue  = BackGroundRenderQueue;
        }

        GameEvent.LazyLoadStart += OnLazyLoadStart;
        GameEvent.LazyLoadEnd += OnLazyLoadEnd;
    }

    void OnDestroy()
    {
        // The events are static on GameEvent and outlive this object, so a leftover handler would
        // run on a destroyed component.
        GameEvent.LazyLoadStart -= OnLazyLoadStart;
        GameEvent.LazyLoadEnd -= OnLazyLoadEnd;
    }

    private void OnLazyLoadStart(object sender, CommonEventArgs e)
    {
        if (world_Tile != null)
        {
            world_Tile.gameObject.SetActive(false);
        }

        if (ParticleEffect != null)
        {
            ParticleEffect.SetActive(false);
        }

        if (TextureLoops != null)
        {
            TextureLoops.SetActive(false);
        }
    }

    private void OnLazyLoadEnd(object sender, CommonEventArgs e)
    {
        if (world_Tile != null)
        {
            world_Tile.gameObject.SetActive(true);
        }

        if (ParticleEffect != null)
        {
            ParticleEffect.SetActive(true);
        }

        if (TextureLoops != null)
        {
            TextureLoops.SetActive(true);
        }
    }
}
