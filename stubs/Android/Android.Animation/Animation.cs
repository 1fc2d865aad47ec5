// Stand-in for android.animation: animators jump straight to their end values.
using System.Collections.Generic;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public virtual void Start() { }
    }

    public class ValueAnimator : Animator { }

    public class ObjectAnimator : ValueAnimator
    {
        readonly Android.Views.View target;
        readonly string property;
        readonly float[] values;
        ObjectAnimator(Java.Lang.Object target, string property, float[] values) { this.target = target as Android.Views.View; this.property = property; this.values = values; }
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator(target, propertyName, values);
        /// <summary>
        /// Only "x" and "y" take effect here, whereas Android would animate any property that has a
        /// float setter.
        /// </summary>
        public override void Start()
        {
            if (target == null || values.Length == 0) return;
            var end = values[values.Length - 1];
            if (property == "x") target.SetX(end);
            else if (property == "y") target.SetY(end);
        }
    }

    public class AnimatorSet : Animator
    {
        readonly List<Animator> items = new List<Animator>();
        public void PlayTogether(ICollection<Animator> items) => this.items.AddRange(items);
        public override void Start() { foreach (var a in items) a.Start(); }
    }
}
