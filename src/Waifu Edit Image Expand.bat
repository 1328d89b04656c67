@echo off
rem Doubles the width and height of every image in images-x2-input-folder, into images-x2-folder or in place.
for /f "usebackq tokens=1,* delims==" %%a in ("%APPDATA%\Waifu Downloader\Waifu_Downloader.conf") do set "%%a=%%~b"
if /i "%image-x2-replace%"=="true" goto replace
if not exist "%images-x2-folder%" md "%images-x2-folder%"
for %%d in ("%images-x2-folder%") do set "output=%%~fd"
pushd "%images-x2-input-folder%"
for /f "delims=" %%f in ('dir /b /a-d *.png *.jpg *.jpeg *.bmp *.gif *.webp 2^>nul') do ffmpeg -y -loglevel error -i "%%~ff" -vf scale=iw*2:ih*2 "%output%\%%f"
popd
exit /b

:replace
rem The original is moved aside into the temp folder, which cleaner.bat empties at the next start.
pushd "%images-x2-input-folder%"
for /f "delims=" %%f in ('dir /b /a-d *.png *.jpg *.jpeg *.bmp *.gif *.webp 2^>nul') do (
    move /y "%%f" "%TEMP%\Waifu_Downloader\%%f" >nul
    ffmpeg -y -loglevel error -i "%TEMP%\Waifu_Downloader\%%f" -vf scale=iw*2:ih*2 "%%~ff"
)
popd
