#!/usr/bin/env bash
# Makes Resource.designer.cs from Resources/ with Debian's aapt, as Xamarin.Android's build does:
# file names go to aapt in lower case, the C# fields keep the names of the files.
# Needs: apt-get install aapt android-framework-res
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d); trap 'rm -rf "$work"' EXIT
for dir in layout drawable; do
  mkdir -p "$work/res/$dir"
  for f in "$here/$dir"/*; do cp "$f" "$work/res/$dir/$(basename "$f" | tr 'A-Z' 'a-z')"; done
done
mkdir -p "$work/gen"
aapt package -f -m -J "$work/gen" -M "$here/../Properties/AndroidManifest.xml" -S "$work/res" -I /usr/share/android-framework-res/framework-res.apk
python3 - "$work/gen" "$here" > "$here/Resource.designer.cs" <<'PY'
import os, re, sys
gen, here = sys.argv[1], sys.argv[2]
java = open([os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == 'R.java'][0]).read()
names = {os.path.splitext(f)[0].lower(): os.path.splitext(f)[0] for d in ('layout', 'drawable') for f in os.listdir(os.path.join(here, d))}
print('#pragma warning disable 1591\n// aapt made this file from Resources/ (aapt-resource.sh)\n\nnamespace SyteNo\n{\n\tpublic partial class Resource\n\t{')
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    print('\n\t\tpublic partial class %s\n\t\t{' % {'attr': 'Attribute'}.get(kind, kind.capitalize()))
    for name, value in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body):
        print('\t\t\t// aapt resource value: %s\n\t\t\tpublic const int %s = %d;' % (value, names.get(name, name) if kind != 'id' else name, int(value, 16)))
    print('\t\t}')
print('\t}\n}\n#pragma warning restore 1591')
PY
