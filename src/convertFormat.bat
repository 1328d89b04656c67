@echo off
rem Converts every file in images-x2-input-folder to the format typed in the window, into images-x2-folder.
for /f "usebackq tokens=1,* delims==" %%a in ("%APPDATA%\Waifu Downloader\Waifu_Downloader.conf") do set "%%a=%%~b"
set /p format=<"%TEMP%\Waifu_Downloader\WaifuURL"
if not exist "%images-x2-folder%" md "%images-x2-folder%"
for %%d in ("%images-x2-folder%") do set "output=%%~fd"
pushd "%images-x2-input-folder%"
for /f "delims=" %%f in ('dir /b /a-d 2^>nul') do ffmpeg -y -loglevel error -i "%%~ff" "%output%\%%~nf.%format%"
popd
