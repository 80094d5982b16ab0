/*
 * Plays a sound and shows confetti at the other object's position when something hits this object,
 * then hides the confetti two seconds later. A flag stops overlapping hits from replaying the
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionOnCollide : MonoBehaviour
{
    [SerializeField] ParticleSystem confettiExplosion;
    AudioSource audioSource;
    bool collided = false;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.white);
        }
        if (!collided)
        {
            audioSource.Play();
            confettiExplosion.transform.position = collision.transform.position;
            confettiExplosion.gameObject.SetActive(true);
        }
        collided = true;
        // Each collision starts its own two-second timer, so the flag can clear two seconds after
        // an earlier hit.
        StartCoroutine(ResetCollision());
    }

    IEnumerator ResetCollision()
    {
        yield return new WaitForSeconds(2f);
        collided = false;
        confettiExplosion.gameObject.SetActive(false);
    }
}
