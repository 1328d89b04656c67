@echo off
rem Stores a typed licence key as line 2 of the licence file, then checks it.
set "licenseFolder=%APPDATA%\Waifu Downloader"
if not exist "%licenseFolder%" md "%licenseFolder%"
set "key="
set /p key=Enter your licence key: 
echo user="%USERNAME%">"%licenseFolder%\license"
echo key="%key%">>"%licenseFolder%\license"
call checkLicense.bat
if "%active%"=="true" (echo The licence is active.) else echo The licence key was not accepted.
pause
