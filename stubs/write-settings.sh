#!/bin/bash
# Writes the render client's settings file, which Constant.init reads, for the stand-in client in
# stubs/render-client. Under Mono, CommonApplicationData is /usr/share.
set -e
client=$(cd "$(dirname "$0")/render-client" && pwd)
settings=/usr/share/BriroRo/BriroroVFX/local
mkdir -p "$client/projects" "$settings"
cat > "$settings/env-pic.ini" <<INI
[UserEnv]
userid=1234
username=artist
installdir=$client
appfilepath=$client/rendercmd.exe
plugindir=$client/plugins
projectdir=$client/projects
guyversion=1.0
skipupload=0
zone=1
platform=2
storage_texture=texture
agent=
INI
