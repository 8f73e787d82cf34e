/*
 * Darkens the button's Background child sprite while it is pressed.
 */
using UnityEngine;

public class UIButtonSplash : MonoBehaviour {

    private const int SPLASH_FRAME = 60;

    private bool _splash;
    private int _splashIndex;
    private UISprite _sprite;
    private Color _originalColor;

	// Use this for initialization
    void Start()
    {
        _splash = false;
        _sprite = (transform.FindChild("Background")).GetComponent( typeof( UISprite ) ) as UISprite;
        _originalColor = _sprite.color;
    }

    // Update is called once per frame
    void Update()
    {
        if( _splash )
        {
        }
    }

    /// <summary>
    /// A press sets the sprite to opaque 40% grey and a release sets it to opaque white; a press
    /// also sets _splash and resets _splashIndex to 0.
    /// </summary>
    void OnPress( bool pressed )
    {
        if( pressed )
        {
            _splash = true;
            _splashIndex = 0;
        }

        if( pressed )
        {
            _sprite.color = new Color( 0.4f, 0.4f, 0.4f, 1.0f );
        }
        else
        {
            _sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
        }
    }
}
