using UnityEngine;

/// <summary>
/// Social Network types, currently supported.
/// </summary>
public enum SocialNetworkType { FACEBOOK, TWITTER, GOOGLE_PLUS };
