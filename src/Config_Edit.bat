@echo off
rem call "Config_Edit.bat" N key "value": line N of the config becomes key="value", every other line stays.
setlocal
set "conf=%APPDATA%\Waifu Downloader\Waifu_Downloader.conf"
set "number=%~1"
set "key=%~2"
set "value=%~3"
set lineNumber=0
if exist "%conf%.new" del "%conf%.new"
for /f "usebackq delims=" %%l in ("%conf%") do (
    set "line=%%l"
    call :copyLine
)
move /y "%conf%.new" "%conf%" >nul
exit /b

:copyLine
set /a lineNumber+=1
if "%lineNumber%"=="%number%" goto newLine
echo %line%>>"%conf%.new"
exit /b

:newLine
echo %key%="%value%">>"%conf%.new"
exit /b
