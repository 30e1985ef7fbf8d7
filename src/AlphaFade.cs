/*
 * Fades the renderer's material alpha up and down in an endless loop of four phases: fade in,
 * hold, fade out, hold. It stays idle until Show is called, and setFadeArgs can replace the
 * serialized step and hold values before that. Update advances one step per frame. The shared
 * _counter carries the current alpha during fades and the elapsed hold during delays. The game
 * pausing through timeScale also freezes the loop.
 */
using UnityEngine;

public class AlphaFade : MonoBehaviour
{
    private enum FadeState
    {
        None,
        FadeIn,
        DelayIn,
        FadeOut,
        DelayOut,
    }

    void Start()
    {
        // Reading renderer.material gives this object its own material instance, so the alpha
        // changes below do not touch other renderers that share the asset.
        _material = transform.renderer.material;
        _originalColor = _material.color;

        // The colour starts fully transparent, so nothing shows until Show starts the first fade
        // in.
        _material.color = new Color( _originalColor.r, _originalColor.g, _originalColor.b, Color.clear.a );
    }

    void Update()
    {
        if ( _fadeState == FadeState.None ||
            ( Time.timeScale == 0 ) )
        {
            return;
        }

        if ( _fadeState == FadeState.FadeIn )
        {
            Color color = _material.color;
            if ( color.a < 1 )
            {
                // The step is per frame, not per second: with the default 0.02 the step is 1/0.02
                // = 50, so alpha goes from 0 to 50 in one frame and the next frame moves on to the
                // hold. A zero duration makes the float step infinite.
                _counter += 1 / _fadeInDuration;
                _material.color = new Color( _originalColor.r, _originalColor.g, _originalColor.b, _counter );
            }
            else
            {
                // ready
                _fadeState = FadeState.DelayIn;

                // A zero delay skips both holds and jumps straight to the next fade.
                if ( 0 == _delay )
                {
                    _fadeState = FadeState.FadeOut;
                    _material.color = new Color( _originalColor.r, _originalColor.g, _originalColor.b, 1f );
                }

                _counter = 0;
            }
        }
        else if ( _fadeState == FadeState.DelayIn )
        {
            // The hold counts 0.1 per frame, so the default delay of 12 lasts 120 frames.
            _counter += 0.1f;
            if ( _counter >= _delay )
            {
                _fadeState = FadeState.FadeOut;
                // The fade out starts from the alpha actually reached, which can be above 1 after
                // an overshooting step.
                _counter = _material.color.a;
            }
        }
        else if ( _fadeState == FadeState.FadeOut )
        {

            Color color = _material.color;
            if ( color.a > 0 )
            {
                _counter -= 1 / _fadeOutDuration;
                _material.color = new Color( _originalColor.r, _originalColor.g, _originalColor.b, _counter );
            }

            // This is checked outside the alpha test so the phase still ends once _counter has
            // gone to zero or below.
            if ( _counter <= 0 )
            {
                // ready
                _fadeState = FadeState.DelayOut;

                if ( 0 == _delay )
                {
                    _fadeState = FadeState.FadeIn;
                    _material.color = new Color( _originalColor.r, _originalColor.g, _originalColor.b, 0f );
                }

                _counter = 0;
            }
        }
        else if ( _fadeState == FadeState.DelayOut )
        {
            _counter += 0.1f;
            if ( _counter >= _delay )
            {
                _fadeState = FadeState.FadeIn;
                _counter = _material.color.a;
            }
        }
    }

    public void setFadeArgs( float fadeInDuration, float delay, float fadeOutDuration )
    {
        _fadeInDuration = fadeInDuration;
        _delay = delay;
        _fadeOutDuration = fadeOutDuration;
    }

    /// <summary>
    /// Show特效
    /// </summary>
    public void Show()
    {
        // Restarting from counter 0 begins a fresh fade in from transparent, whatever phase was
        // running.
        _fadeState = FadeState.FadeIn;
        _counter = 0;
    }


    [SerializeField]
    private float _fadeInDuration = 0.02f;
    [SerializeField]
    private float _delay = 12;
    [SerializeField]
    private float _fadeOutDuration = 0.05f;

    private FadeState _fadeState = FadeState.None;
    private float _counter = 0.0f;

    private Color _originalColor;
    private Material _material;
}
