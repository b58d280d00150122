/*
 * Covers the standalone conversation test scene and several small scene helpers: the soft mask
 * refresh, the swap of TextMeshPro materials to soft mask shaders, card dragging, horizontal field
 * of view and item filling. The scene test drives TestScene through Do and the text Screen. The
 * helper checks build bare GameObjects and read their components directly.
 */
using SoftMasking;
using SoftMasking.Samples;
using SoftMasking.TextMeshPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The conversation test scene and the soft mask helpers.</summary>
public class SceneHelperTests : Game
{
    [Fact]
    public void TheTestScenePlaysAnEncounterToItsEndingText()
    {
        TestScene.Build();
        Do("tap Start");
        RunUntilShown("Text: Quick question: coffee or tea?");
        // The test scene leaves the [name] placeholder as it is, and a typing line sits between
        // the greeting and the question.
        Assert.Contains("Text: Hi [name]! I'm Anna, new in town.\nText: typing", Screen);
        RunUntilShown("[AnswerButton]");
        // Gives the answer button time to settle before it is tapped.
        Engine.Run(0.3f);
        Do("tap AnswerButton");
        RunUntilShown("Text: There's a tea house in the old town.");
        Assert.Contains("Text: Tea, please.\nText: Tea? Fancy. I like that.", Screen);
        RunUntilShown("[AnswerButton]");
        Engine.Run(0.3f);
        Do("tap AnswerButton");
        RunUntilShown("EndingText: Anna moved on, but she still thinks of your chats.");
        Assert.DoesNotContain("Tea house", Screen);
    }

    [Fact]
    public void SoftMaskHelpersMarkDirtyReplaceMaterialsDragSetTheFieldOfViewAndFillItems()
    {
        var mask = new GameObject("Mask").AddComponent<SoftmaskHackFix>();
        Engine.Run(2.2f);
        // Two marks in 2.2 s; after the object is disabled and enabled again, the count reads 2
        // again 0.7 s later.
        Assert.Equal(2, mask.GetComponent<SoftMask>().dirtyCount);
        Engine.Run(0.5f);
        mask.gameObject.SetActive(false);
        mask.gameObject.SetActive(true);
        Engine.Run(0.7f);
        Assert.Equal(2, mask.GetComponent<SoftMask>().dirtyCount);

        var material = new Material(new Shader("TextMeshPro/Distance Field"));
        material.SetFloat("_FaceDilate", 0.3f);
        // Replace gives null while the soft mask shader does not exist yet; creating it on the
        // next line lets the same material be replaced.
        Assert.Null(new MaterialReplacer().Replace(material));
        new Shader("Soft Mask/TextMeshPro/Distance Field");
        var replaced = new MaterialReplacer().Replace(material);
        Assert.Equal("Soft Mask/TextMeshPro/Distance Field", replaced.shader.name);
        // Float properties such as _FaceDilate carry over to the replaced material.
        Assert.Equal(0.3f, replaced.GetFloat("_FaceDilate"));
        // A material whose shader is not a TextMeshPro one is not replaced.
        Assert.Null(new MaterialReplacer().Replace(new Material(new Shader("UI/Default"))));

        var draggable = new GameObject("Card").AddComponent<Draggable>();
        draggable.OnDrag(new PointerEventData { delta = new Vector2(3, 4) });
        // Drag deltas add up: (3, 4) + (1, 1) = (4, 5).
        draggable.OnDrag(new PointerEventData { delta = new Vector2(1, 1) });
        Assert.Equal(new Vector2(4, 5), ((RectTransform)draggable.transform).anchoredPosition);

        var fov = new GameObject("Camera").AddComponent<HorizontalFovSetter>();
        fov.horizontalFov = 90;
        fov.GetComponent<Camera>().aspect = 1.5f;
        Engine.Run(0);
        // The expected 60 is the horizontal 90 divided by the aspect 1.5.
        Assert.Equal(60, fov.GetComponent<Camera>().fieldOfView, 3);

        var item = new GameObject("Item").AddComponent<Item>();
        item.title = new GameObject("Title").AddComponent<Text>();
        item.healthBar = (RectTransform)new GameObject("Health").transform;
        // The first of the two numbers, 0.5, becomes the health bar's x anchor max, and its y
        // stays 1.
        item.Set("Sword", null, new Color(1, 0, 0), 0.5f, 0.2f);
        Assert.Equal("Sword", item.title.text);
        Assert.Equal(new Vector2(0.5f, 1), item.healthBar.anchorMax);
    }
}
