@echo off
for /f "usebackq tokens=1,* delims==" %%a in ("%APPDATA%\Waifu Downloader\Waifu_Downloader.conf") do set "%%a=%%~b"
set /p URL=<"%TEMP%\Waifu_Downloader\WaifuURL"
yt-dlp -x --audio-format mp3 -P "%audio-folder%" "%URL%"
