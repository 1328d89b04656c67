@echo off
rem Asks the licence server about the stored key and rewrites the licence file: active only when it answers exactly true.
set "licenseFolder=%APPDATA%\Waifu Downloader"
if not exist "%licenseFolder%" md "%licenseFolder%"
set "key="
set "answer="
set "active=false"
if exist "%licenseFolder%\license" for /f "usebackq skip=1 tokens=1,* delims==" %%a in ("%licenseFolder%\license") do if not defined key set "key=%%~b"
if defined key for /f "delims=" %%r in ('curl -s "%WAIFU_LICENSE_SERVER%/check?key=%key%"') do if defined answer (set "answer=more") else set "answer=%%r"
if "%answer%"=="true" set "active=true"
echo user="%USERNAME%">"%licenseFolder%\license"
echo key="%key%">>"%licenseFolder%\license"
echo active="%active%">>"%licenseFolder%\license"
