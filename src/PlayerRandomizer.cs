/*
 * Gives a player a random skin texture, hair style and hair colour from the scene's GameGenerator
 * lists. The owning client, or an offline game, rolls the three indices in Awake, applies them and
 * sends them by RPC; other clients apply the same indices in SetPlayerPlayerTextures.
 */
using Photon.Pun;
using System;
using UnityEngine;

public class PlayerRandomizer : MonoBehaviour {
    private GameGenerator playerGenerator;
    [HideInInspector] public Transform playerHead;

    private PhotonView view;

    void Awake() {
        playerGenerator = FindObjectOfType<GameGenerator>();

        // Without a GameGenerator or an assigned head, the player keeps its default look.
        if (!playerGenerator || !playerHead) {
            return;
        }

        view = GetComponent<PhotonView>();

        // Remote copies of another client's player wait for the RPC instead.
        if (!view || view.IsMine || !PhotonNetwork.IsConnected) {
            // Clock-based seed: 250 ms past the second at 1.5 s unscaled time gives 250 + 1500 =
            // 1750. The GameGenerator call follows once the rolls are done.
            UnityEngine.Random.InitState(DateTime.Now.Millisecond + (int)(Time.unscaledTime * 1000));
            RandomizePlayer();
            GameGenerator.SetRandomToOldSeed();
        }
        
    }

    void RandomizePlayer() {
        int skinTextureIndex = UnityEngine.Random.Range(0, playerGenerator.generator.playerTextures.Count);
        AddSkinTexture(skinTextureIndex);
        int hairStyleIndex = UnityEngine.Random.Range(0, playerGenerator.generator.hairStyles.Count);
        int hairColorIndex = UnityEngine.Random.Range(0, playerGenerator.generator.hairColors.Count);
        AddHair(hairStyleIndex, hairColorIndex);
        
        if (view && PhotonNetwork.IsConnected) {
            PhotonDebugger.IncrementNumberOfMessages("set player textures");
            // Buffered, so players who join later still get these; this client applied them already.
            view.RPC("SetPlayerPlayerTextures", RpcTarget.OthersBuffered, view.ViewID, skinTextureIndex, hairStyleIndex, hairColorIndex);
        }
    }

    void AddSkinTexture(int skinTextureIndex) {
        Material skinColorMat = new Material(Shader.Find("Standard"));
        skinColorMat.mainTexture = playerGenerator.generator.playerTextures[skinTextureIndex];
        GetComponentInChildren<SkinnedMeshRenderer>().material = skinColorMat;
    }

    void AddHair(int hairStyleIndex, int hairColorIndex) {
        // Spawned at the head with the prefab's own rotation and parented there so it follows the
        // head.
        GameObject hat = Instantiate(playerGenerator.generator.hairStyles[hairStyleIndex], playerHead.position, Quaternion.Euler(playerGenerator.generator.hairStyles[hairStyleIndex].transform.eulerAngles), playerHead);

        // Hair with child objects is coloured through its first child's SkinnedMeshRenderer,
        // otherwise through its own MeshRenderer.
        if (hat.transform.childCount > 0) {
            hat.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().material = playerGenerator.generator.hairColors[hairColorIndex];
        }
        else {
            hat.GetComponent<MeshRenderer>().material = playerGenerator.generator.hairColors[hairColorIndex];
        }
    }

    [PunRPC]
    void SetPlayerPlayerTextures(int viewID, int skinTextureIndex, int hairStyleIndex, int hairColorIndex) {
        if (!view) {
            view = GetComponent<PhotonView>();
        }

        // Calls carrying another player's view ID are dropped.
        if (view.ViewID != viewID) {
            return;
        }

        // Any index outside this client's lists leaves the player unchanged.
        if (skinTextureIndex < 0 || skinTextureIndex >= playerGenerator.generator.playerTextures.Count ||
            hairStyleIndex < 0 || hairStyleIndex >= playerGenerator.generator.hairStyles.Count ||
            hairColorIndex < 0 || hairColorIndex >= playerGenerator.generator.hairColors.Count) {
            return;
        }

        AddSkinTexture(skinTextureIndex);
        AddHair(hairStyleIndex, hairColorIndex);
    }
}
