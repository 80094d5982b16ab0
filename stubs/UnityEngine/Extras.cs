// Stand-ins for two outside assets: RuntimePreviewGenerator (renders a model to a texture; here a blank
// texture of the asked size) and Boo.Lang's List<T> (a list whose Add returns the list).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class RuntimePreviewGenerator
{
    public static Color BackgroundColor { get; set; } = Color.clear;

    public static Texture2D GenerateModelPreview(Transform model, int width = 64, int height = 64, bool shouldCloneModel = false) =>
        new Texture2D(width, height) { name = model != null ? model.name + " preview" : "preview" };
}

namespace Boo.Lang
{
    public class List<T> : IEnumerable<T>
    {
        private readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public List<T> Add(T item)
        {
            items.Add(item);
            return this;
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
