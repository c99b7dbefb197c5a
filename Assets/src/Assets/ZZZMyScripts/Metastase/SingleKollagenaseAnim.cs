/*
 * Collects every legacy Animation under one object and all their clip states so callers can play,
 * stop, scrub or change the speed of all of them together. The constructor counts the states in
 * one pass and stores them in a second, because an Animation only enumerates its states.
 */
using UnityEngine;

public class SingleKollagenaseAnim
{
    public GameObject gameObject;

    // Zyklen
    private Animation[] animations;
    private AnimationState[] animationStates;
    private int i;
    private int animationsLength;
    private int animationStatesLength;
    public float width;

    public SingleKollagenaseAnim(GameObject gameObject)
    {
        this.gameObject = gameObject;

        animations = gameObject.GetComponentsInChildren<Animation>();
        animationsLength = animations.Length;
        animationStatesLength = 0;
        for (i = 0; i < animationsLength; i++)
        {
            Animation animation = animations[i];
            // Turned off so nothing starts before PlayAnimation.
            animation.playAutomatically = false;

            foreach (AnimationState state in animation)
            {
                animationStatesLength++;
            }
        }
        animationStates = new AnimationState[animationStatesLength];
        int stateIndex = 0;
        for (i = 0; i < animationsLength; i++)
        {
            Animation animation = animations[i];
            foreach (AnimationState state in animation)
            {
                animationStates[stateIndex++] = state;
            }
        }
    }

    public void PlayAnimation()
    {
        for (i = 0; i < animationsLength; i++)
        {
            animations[i].Play();
        }
    }

    public void StopAnimation()
    {
        for (i = 0; i < animationsLength; i++)
        {
            animations[i].Stop();
        }
    }

    public void SetAnimationPercent( float percent)
    {
        for (i = 0; i < animationStatesLength; i++)
        {
            // The Unity object check skips states whose object no longer exists.
            if (animationStates[i])
            {
                // normalizedTime 0 is the clip start and 1 its end, applied equally to every clip.
                animationStates[i].normalizedTime = percent;
            }
        }
    }

    public void SetAnimationSpeed( float speed)
    {
        for (i = 0; i < animationStatesLength; i++)
        {
            if (animationStates[i])
            {
                animationStates[i].speed = speed;
            }
        }
    }
}
