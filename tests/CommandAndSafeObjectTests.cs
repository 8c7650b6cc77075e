/*
 * Checks that SceneExplorer's serialized forms keep their data. A Command written by ConvertToJSON
 * and read back through its string constructor keeps every field. The Safe* wrappers copy Unity
 * values and objects into plain fields and give them back. ToSafeObject(null) resets a wrapper to
 * a zero id and empty strings. SafeMaterial.ToObject returns the material it is given and logs
 * when the shader name differs from the recorded one. SafeArray turns each item into its own JSON
 * string.
 */
using System;
using SceneExplorer;
using UnityEngine;
using Xunit;

public class CommandAndSafeObjectTests
{
    [Fact]
    public void ACommandRoundTripsThroughJson()
    {
        Command sent = new Command { guid = "g", uid = "u", host = "h", port = 8123, date = new DateTime(2026, 12, 13, 14, 5, 6), command = "CommandSendComponents", innerJSON = "{\"a\":[1,2]}" };
        Command received = new Command(sent.ConvertToJSON());
        Assert.Equal((sent.guid, sent.uid, sent.host, sent.port, sent.date, sent.command, sent.innerJSON),
            (received.guid, received.uid, received.host, received.port, received.date, received.command, received.innerJSON));

        // An empty string gives the defaults: empty uid and command, port 80 and
        // DateTime.MinValue.
        Command empty = new Command(string.Empty);
        Assert.Equal((string.Empty, 80, DateTime.MinValue, string.Empty), (empty.uid, empty.port, empty.date, empty.command));
    }

    [Fact]
    public void VectorsAndRotationsRoundTrip()
    {
        SafeVector2 v2 = new SafeVector2();
        v2.ToSafeObject(new Vector2(1.5f, -2f));
        SafeVector3 v3 = new SafeVector3();
        v3.ToSafeObject(new Vector3(1f, 2f, 3f));
        SafeQuaternion q = new SafeQuaternion();
        q.ToSafeObject(Quaternion.Euler(10f, 20f, 30f));
        // Exact equality works here because each value chosen is exactly representable as a float.
        // The stub Quaternion keeps only its Euler angles, so the rotation comes back as the same
        // three numbers.
        Assert.Equal((1.5f, -2f), (v2.ToObject().x, v2.ToObject().y));
        Assert.Equal((1f, 2f, 3f), (v3.ToObject().x, v3.ToObject().y, v3.ToObject().z));
        Vector3 euler = q.ToObject().eulerAngles;
        Assert.Equal((10f, 20f, 30f), (euler.x, euler.y, euler.z));
    }

    [Fact]
    public void CopiesOfObjectsKeepIdsAndNamesAndNullIsEmpty()
    {
        GameObject go = new GameObject("SafeCopy");
        Material material = new Material { name = "Mat", shader = new Shader { name = "Diffuse" } };
        SafeGameObject safeGo = new SafeGameObject();
        safeGo.ToSafeObject(go);
        SafeTransform safeTransform = new SafeTransform();
        safeTransform.ToSafeObject(go.transform);
        SafeMaterial safeMaterial = new SafeMaterial();
        safeMaterial.ToSafeObject(material);
        Assert.Equal((go.GetInstanceID(), "SafeCopy"), (safeGo.instanceId, safeGo.name));
        // A transform takes its name from its GameObject, so it reads "SafeCopy".
        // gameObjectInstanceId links it to the object's own id.
        Assert.Equal((go.transform.GetInstanceID(), "SafeCopy", go.GetInstanceID()), (safeTransform.instanceId, safeTransform.name, safeTransform.gameObjectInstanceId));
        Assert.Equal((material.GetInstanceID(), "Mat", "Diffuse"), (safeMaterial.instanceId, safeMaterial.name, safeMaterial.shaderName));

        // Passing null must overwrite the ids and names filled in above, not keep them.
        safeGo.ToSafeObject(null);
        safeTransform.ToSafeObject(null);
        safeMaterial.ToSafeObject(null);
        Assert.Equal((0, string.Empty), (safeGo.instanceId, safeGo.name));
        Assert.Equal((0, string.Empty, 0), (safeTransform.instanceId, safeTransform.name, safeTransform.gameObjectInstanceId));
        Assert.Equal((0, string.Empty, string.Empty), (safeMaterial.instanceId, safeMaterial.name, safeMaterial.shaderName));
    }

    [Fact]
    public void AMaterialWhoseShaderChangedIsLogged()
    {
        Material material = new Material { shader = new Shader { name = "Diffuse" } };
        SafeMaterial safeMaterial = new SafeMaterial();
        safeMaterial.ToSafeObject(material);
        // While Log is open, Debug output goes to a string that the asserts can search.
        using (Log log = new Log())
        {
            Assert.Same(material, safeMaterial.ToObject(material));
            Assert.DoesNotContain("Shader Name changed", log.Text);
            material.shader.name = "Specular";
            Assert.Same(material, safeMaterial.ToObject(material));
            // The message puts the material's current shader name first and the recorded name
            // second.
            Assert.Contains("Shader Name changed Specular != Diffuse", log.Text);
        }
    }

    [Fact]
    public void AnArrayGivesOneJsonStringAnItem()
    {
        SafeArray array = new SafeArray();
        array.ToSafeObject(new object[] { new Command { command = "First" }, new SafeGameObject { instanceId = 7, name = "Second" } });
        Assert.Equal(2, array.safeItems.Length);
        Assert.Equal("First", new Command(array.safeItems[0]).command);
        // The whole JSON text is compared, so field order (instanceId, then name) and the lack of
        // spaces are part of the check.
        Assert.Equal("{\"instanceId\":7,\"name\":\"Second\"}", array.safeItems[1]);
        // Assert.Empty fails on null, so this also proves that null input gives an empty array.
        array.ToSafeObject(null);
        Assert.Empty(array.safeItems);
    }
}
