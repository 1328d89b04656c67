#!/usr/bin/env bash
# Builds the program, then runs each script from the build's output folder under wine's cmd, as the window runs it,
# with the real yt-dlp, gallery-dl, ffmpeg and curl, and checks the files that come out.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src/Waifu_Downloader.csproj" -nologo -v q || exit 1
out="$root/src/bin/Debug/net48"
[ -f "$out/Waifu_Downloader.exe" ] || { echo "no Waifu_Downloader.exe in $out"; exit 1; }

work=$(mktemp -d)
export WINEPREFIX="$work/prefix" WINEDEBUG=-all WINEPATH='Z:\'"${work//\//\\}"'\shim'
wine=/usr/lib/wine/wine64
appdata="$WINEPREFIX/drive_c/users/$(id -un)/AppData/Roaming/Waifu Downloader"
temp="$WINEPREFIX/drive_c/users/$(id -un)/Temp/Waifu_Downloader"
win() { echo "Z:${1//\//\\}"; }

# The shim runs the Debian tool of its name, with Z:\ and C:\ arguments turned into Unix paths.
mkdir -p "$work/shim" "$work/media" "$work/files"
cat > "$work/shim/shim" <<'EOF'
#!/bin/bash
args=()
for a in "$@"; do
  case "$a" in
    [Zz]:\\*) a=${a:2}; a=${a//\\//} ;;
    [Cc]:\\*) a=${a:2}; a="$WINEPREFIX/drive_c${a//\\//}" ;;
  esac
  args+=("$a")
done
exec "/usr/bin/$(basename "$0" .exe)" "${args[@]}"
EOF
chmod +x "$work/shim/shim"
for tool in yt-dlp gallery-dl ffmpeg curl; do ln -s shim "$work/shim/$tool.exe"; done

port() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
media_port=$(port); license_port=$(port); closed_port=$(port)
ffmpeg -loglevel error -f lavfi -i testsrc=size=160x120:rate=10 -f lavfi -i sine -t 2 -pix_fmt yuv420p -shortest "$work/media/clip.mp4"
ffmpeg -loglevel error -f lavfi -i testsrc=size=64x48 -frames:v 1 "$work/media/thumb.jpg"
cat > "$work/media/page.html" <<EOF
<html><head><title>Clip</title>
<meta property="og:title" content="Test Clip">
<meta property="og:image" content="http://127.0.0.1:$media_port/thumb.jpg">
<meta property="og:video" content="http://127.0.0.1:$media_port/clip.mp4">
</head><body></body></html>
EOF
(cd "$work/media" && exec python3 -m http.server --bind 127.0.0.1 "$media_port") > /dev/null 2>&1 &
media_server=$!
python3 "$root/stubs/license-server.py" "$license_port" 2> "$work/license-server.log" &
license_server=$!
trap 'kill $media_server $license_server 2>/dev/null; rm -rf "$work"' EXIT
sleep 1

passed=0; failed=0
check() {  # check "what" command...
  if "${@:2}"; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAILED: $1"; fi
}
# Runs a script from the output folder as the window does; the pipe waits for every child, wine's cmd does not.
run() { (cd "$out" && $wine cmd /c "$1" 2>&1 | cat >> "$work/wine.log"); }
# What MainWindow reads: line N of a file from character C starts with the value.
reads() { [ "$(sed -n "$2p" "$1" | tr -d '\r' | cut -c$(($3 + 1))-$(($3 + ${#4})))" = "$4" ]; }
# The window writes the text box into WaifuURL before it runs a script.
url() { printf '%s\r\n' "$1" > "$temp/WaifuURL"; }
config() {  # config thumbnail audio video images expand-input expand-output replace
  printf '%s\r\n' "thumbnail-folder=\"$(win "$1")\"" "audio-folder=\"$(win "$2")\"" "video-folder=\"$(win "$3")\"" \
    "images-folder=\"$(win "$4")\"" "images-x2-input-folder=\"$(win "$5")\"" "images-x2-folder=\"$(win "$6")\"" \
    "image-x2-replace=\"$7\"" 'mute-music="false"' > "$appdata/Waifu_Downloader.conf"
}
size() { [ "$(ffprobe -v error -select_streams v:0 -show_entries stream=width,height -of csv=p=0 "$1")" = "$2" ]; }
only() { [ "$(ls "$1" | grep -c "$2")" = 1 ] && [ "$(find "$work/files" -type f | wc -l)" = "$3" ]; }  # and no file elsewhere

# Start-up: cleaner.bat empties the temp folder and keeps it.
mkdir -p "$temp" && touch "$temp/old"
run cleaner.bat
check "cleaner.bat empties the temp folder and keeps it" [ -d "$temp" -a -z "$(ls -A "$temp")" ]

# Licence: the stand-in always refuses, and so does no server.
printf 'MYKEY\r\n' | (cd "$out" && WAIFU_LICENSE_SERVER="http://127.0.0.1:$license_port" $wine cmd /c updateLicense.bat 2>&1 | cat >> "$work/wine.log")
check "updateLicense.bat stores the typed key and the server is asked for it" \
  eval 'reads "$appdata/license" 2 0 key=\"MYKEY\" && grep -q "check?key=MYKEY" "$work/license-server.log"'
check "updateLicense.bat leaves the licence inactive" reads "$appdata/license" 3 8 false
rm -f "$appdata/license"
WAIFU_LICENSE_SERVER="http://127.0.0.1:$license_port" run checkLicense.bat
check "checkLicense.bat against the stand-in writes three lines, the third inactive" \
  eval '[ $(wc -l < "$appdata/license") = 3 ] && reads "$appdata/license" 3 8 false'
printf 'user="x"\r\nkey="MYKEY"\r\nactive="true"\r\n' > "$appdata/license"
WAIFU_LICENSE_SERVER="http://127.0.0.1:$closed_port" run checkLicense.bat
check "checkLicense.bat with no server keeps the key and writes inactive" \
  eval 'reads "$appdata/license" 2 0 key=\"MYKEY\" && reads "$appdata/license" 3 8 false'

# Config_Edit.bat, called exactly as the window calls it.
edit() { printf '@cmd /C call "Config_Edit.bat" %s\r\n' "$1" > "$out/edit-test.bat"; run edit-test.bat; rm "$out/edit-test.bat"; }
cp "$out/Waifu_Downloader.conf" "$appdata/"
expected=$(sed '3s/.*/video-folder="C:\\My Videos\\Waifu clips"\r/' "$appdata/Waifu_Downloader.conf")
edit '3 video-folder "C:\My Videos\Waifu clips"'
check "Config_Edit.bat changes line 3 alone, path with spaces kept" [ "$(cat "$appdata/Waifu_Downloader.conf")" = "$expected" ]
edit '8 mute-music "true"'
check "mute on: line 8 reads true from character 12" reads "$appdata/Waifu_Downloader.conf" 8 12 true
edit '8 mute-music "false"'
check "mute off: line 8 no longer reads true" eval '! reads "$appdata/Waifu_Downloader.conf" 8 12 true && reads "$appdata/Waifu_Downloader.conf" 8 12 false'
edit '7 image-x2-replace "true"'
check "replace on: line 7 reads true from character 18, the other lines as before" eval \
  'reads "$appdata/Waifu_Downloader.conf" 7 18 true && [ "$(sed 7d "$appdata/Waifu_Downloader.conf")" = "$(echo "$expected" | sed 7d)" ]'

# Downloads, each into its own folder and no other.
f="$work/files"
config "$f/Thumbnails" "$f/Audio" "$f/Video" "$f/Images" "$f/Input" "$f/Images x2" false
url "http://127.0.0.1:$media_port/page.html"
run "Waifu Downloader Thumbnail.bat"
check "Thumbnail: the thumbnail lands in thumbnail-folder alone" only "$f/Thumbnails" '\.jpg$' 1
run "Waifu Downloader MP3.bat"
check "MP3: an .mp3 lands in audio-folder alone" only "$f/Audio" '\.mp3$' 2
run "Waifu Downloader MP4.bat"
check "MP4: an .mp4 lands in video-folder alone" only "$f/Video" '\.mp4$' 3
url "http://127.0.0.1:$media_port/thumb.jpg"
run "Waifu Downloader Images.bat"
check "Images: the linked image lands in images-folder alone" only "$f/Images" 'thumb\.jpg$' 4

# Expand and convert.
rm -rf "$f"/*; mkdir -p "$f/Input"
ffmpeg -loglevel error -f lavfi -i testsrc=size=64x48 -frames:v 1 "$f/Input/first image.jpg"
ffmpeg -loglevel error -f lavfi -i testsrc=size=30x20 -frames:v 1 "$f/Input/second.jpg"
run "Waifu Edit Image Expand.bat"
check "Expand: both images doubled in images-x2-folder, originals untouched" eval \
  'size "$f/Images x2/first image.jpg" 128,96 && size "$f/Images x2/second.jpg" 60,40 && size "$f/Input/first image.jpg" 64,48 && size "$f/Input/second.jpg" 30,20'
url png
run convertFormat.bat
check "Convert: each .jpg becomes a .png in images-x2-folder" eval \
  '[ "$(ffprobe -v error -show_entries stream=codec_name -of csv=p=0 "$f/Images x2/first image.png")" = png ] && [ -f "$f/Images x2/second.png" ]'
rm -rf "$f/Images x2"
config "$f/Thumbnails" "$f/Audio" "$f/Video" "$f/Images" "$f/Input" "$f/Images x2" true
run "Waifu Edit Image Expand.bat"
check "Expand with replace: the originals doubled, nothing in images-x2-folder" eval \
  'size "$f/Input/first image.jpg" 128,96 && size "$f/Input/second.jpg" 60,40 && [ ! -e "$f/Images x2" ]'

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
