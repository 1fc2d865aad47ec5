# Builds R with Debian's aapt from Droid/Resources and writes it as .NET for Android's ResourceConstant class.
import os, re, shutil, subprocess, sys
src, out = sys.argv[1], sys.argv[2]
res, gen = os.path.join(out, "res"), os.path.join(out, "aapt")
shutil.rmtree(res, ignore_errors=True)
names = {}  # aapt wants lower-case file names; the code keeps the case of the file's own name
for folder in os.listdir(os.path.join(src, "Resources")):
    os.makedirs(os.path.join(res, folder))
    for f in os.listdir(os.path.join(src, "Resources", folder)):
        stem, ext = os.path.splitext(f)
        names.setdefault((folder.split("-")[0], stem.lower()), set()).add(stem)
        shutil.copy(os.path.join(src, "Resources", folder, f), os.path.join(res, folder, stem.lower() + ext))
os.makedirs(gen, exist_ok=True)
subprocess.run(["aapt", "package", "-f", "-m", "-J", gen, "-M", os.path.join(src, "AndroidManifest.xml"), "-S", res,
                "-I", "/usr/share/android-framework-res/framework-res.apk"], check=True)
kinds = dict(layout="Layout", id="Id", string="String", color="Color", drawable="Drawable", style="Style", dimen="Dimension",
             attr="Attribute", array="Array", anim="Animation", styleable="Styleable", xml="Xml", menu="Menu", mipmap="Mipmap",
             raw="Raw", integer="Integer", bool="Boolean", font="Font")
java = open(next(os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == "R.java")).read()
cs = ["namespace _Microsoft.Android.Resource.Designer", "{", "public partial class ResourceConstant", "{"]
for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, re.S):
    cs.append(f"public partial class {kinds[kind]}\n{{")
    for arr, name, value in re.findall(r"public static final int(\[\])? (\w+)\s*=\s*(\{.*?\}|[^;]+);", body, re.S):
        for name in sorted(names.get((kind, name), {name})):  # files whose names differ only in case share one resource
            cs.append(f"public static int[] {name} = new int[] {' '.join(value.split())};" if arr else f"public const int {name} = {value};")
    cs.append("}")
open(os.path.join(out, "ResourceConstant.g.cs"), "w").write("\n".join(cs + ["}", "}", ""]))
